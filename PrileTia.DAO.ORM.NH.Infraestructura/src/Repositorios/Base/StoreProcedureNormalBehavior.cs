/*
 * Builds a native SQL query by appending to sqlExec one entry for each property of the input
 * object that carries the input attribute type. It then binds the values of those properties as
 * named parameters. Entries are separated by commas, and the three parts are joined with single
 * spaces into the text passed to session.CreateSQLQuery.
 */
using NHibernate;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NHibernate.Util;
using PrileTia.Utilidades.Generales.Extenciones;
using NHibernate.Impl;
using NHibernate.Type;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    public class StoreProcedureNormalBehavior : IStoreProcedureBehavior
    {
        public ISession session { get; set; }
        public ISQLQuery query { get; set; }
        public Type tipoAttrParametrosIn { get; set; }

        public ISQLQuery ArmarQuery(object parametrosIn, string sqlPreExec, string sqlExec, string sqlPostExec)
        {
            if (parametrosIn != null)
            {
                List<PropertyInfo> parametros = new List<PropertyInfo>();
                string stringAux = string.Empty;
                string sqlCompleta = string.Empty;
                int indiceProp = 1;
                var propiedadesConAttributEjecucionProcedimiento = parametrosIn.GetType().GetValoresCustumAttributosInfo(tipoAttrParametrosIn);
                foreach (var sq in propiedadesConAttributEjecucionProcedimiento)
                {
                    // The attribute text is split on commas. If a third part equals OUTPUT or OUT
                    // in any case, the entry becomes "@first=@second  OUTPUT " and nothing is
                    // bound. Otherwise the entry is the placeholder ":PropertyName", so property
                    // Id gives ":Id".
                    string[] arrParamsLlamadaSP = sq.Value.Split(new char[] { ',' });
                    if ((arrParamsLlamadaSP).Count() > 2 && (arrParamsLlamadaSP[2].ToUpper() == "OUTPUT" || arrParamsLlamadaSP[2].ToUpper() == "OUT"))
                    {
                        stringAux += string.Format("@{0}=@{1}  OUTPUT ", arrParamsLlamadaSP[0], arrParamsLlamadaSP[1]);
                    }
                    else
                    {
                        stringAux += string.Format(":{1}", arrParamsLlamadaSP[0], sq.Key.Name);
                        parametros.Add(sq.Key);
                    }
                    // indiceProp counts from 1, so a comma follows every entry except the last;
                    // three input properties A, B and C give ":A,:B,:C".
                    if (indiceProp < propiedadesConAttributEjecucionProcedimiento.Count())
                    {
                        stringAux += ",";
                    }

                    indiceProp++;
                }
                sqlExec += stringAux;
                sqlCompleta = string.Empty;
                sqlCompleta = string.Format("{0} {1} {2}", sqlPreExec, sqlExec, sqlPostExec);
                query = session.CreateSQLQuery(sqlCompleta);
                if (parametros.Any())
                {
                    foreach (PropertyInfo pi in parametros)
                    {
                        // Each input property is bound under its own name, with the NHibernate
                        // type mapped from its value's type; a type with no mapping leaves that
                        // placeholder unbound.
                        var valorTipo = pi.GetValorTipo(parametrosIn);

                        bool isTSmall = false;
                        bool isNull = false;
                        var tipoDatoHibernate = valorTipo.Key.SetTipoDatoHibernate(out isTSmall, out isNull);
                        if (tipoDatoHibernate != null)
                        {
                            ((SqlQueryImpl)query).SetParameter(pi.Name, valorTipo.Value, tipoDatoHibernate);
                        }
                    }
                }

                return query;
            }
            // With no input object the parts run as they are, with no arguments.
            query = session.CreateSQLQuery(string.Format("{0} {1} {2}", sqlPreExec, sqlExec, sqlPostExec));
            return query;
        }
    }
}

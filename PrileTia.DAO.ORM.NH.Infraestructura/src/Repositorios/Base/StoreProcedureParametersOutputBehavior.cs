/*
 * Builds a native SQL call from the input object's properties marked with the input attribute
 * type, writing "@name=:Property" for inputs and "@a=@b  OUTPUT" for outputs, and binds the input
 * values as NHibernate parameters. Unlike the normal behavior, it still builds and creates the
 * query when the input object is null, with no arguments.
 */
using NHibernate;
using NHibernate.Transform;
using NHibernate.Impl;
using PrileTia.Utilidades.Generales.Extenciones;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    public class StoreProcedureParametersOutputBehavior : IStoreProcedureBehavior
    {
        public ISession session { get; set; }
        public ISQLQuery query { get; set; }
        public Type tipoAttrParametrosIn { get; set; }
        public ISQLQuery ArmarQuery(object parametrosIn, string sqlPreExec, string sqlExec, string sqlPostExec)
        {
            string stringAux = string.Empty;
            string sqlCompleta = string.Empty;
            List<PropertyInfo> parametros = new List<PropertyInfo>();
            if (parametrosIn != null)
            {
                int indiceProp = 1;
                var propiedadesConAttributEjecucionProcedimiento = parametrosIn.GetType().GetValoresCustumAttributosInfo(tipoAttrParametrosIn);
                foreach (var sq in propiedadesConAttributEjecucionProcedimiento)
                {
                    string[] arrParamsLlamadaSP = sq.Value.Split(new char[] { ',' });

                    // When no input attribute type was given, a value containing "_out_" marks an
                    // output and loses its first five characters, so "_out_Saldo" gives "
                    // @Saldo=@Saldo  OUTPUT ".
                    bool isV3 = false;
                    if (tipoAttrParametrosIn == null)
                    {
                        isV3 = (sq.Value.IndexOf("_out_") != -1);
                        if (isV3) arrParamsLlamadaSP[0] = sq.Value.Substring(5);
                    }


                    // && binds tighter than ||, so isV3 alone makes an output. Otherwise a second
                    // part of OUTPUT or OUT does, so property Total with "total,OUT" gives "
                    // @Total=@total  OUTPUT ".
                    if ((arrParamsLlamadaSP).Count() > 1 && (arrParamsLlamadaSP[1].ToUpper() == "OUTPUT" || arrParamsLlamadaSP[1].ToUpper() == "OUT") || isV3)
                    {
                        stringAux += string.Format(" @{0}=@{1}  OUTPUT ", (!isV3) ? sq.Key.Name : arrParamsLlamadaSP[0], arrParamsLlamadaSP[0]);
                    }
                    else
                    {
                        // Inputs map the procedure parameter to a placeholder named after the
                        // property, so "id" on property Id gives " @id=:Id"; the property is kept
                        // for binding below.
                        stringAux += string.Format(" @{0}=:{1}", arrParamsLlamadaSP[0], sq.Key.Name);
                        parametros.Add(sq.Key);
                    }
                    if (indiceProp < propiedadesConAttributEjecucionProcedimiento.Count())
                    {
                        stringAux += ",";
                    }

                    indiceProp++;
                }
            }

            sqlExec += stringAux;
            sqlCompleta = string.Empty;
            sqlCompleta = string.Format("{0} {1} {2}", sqlPreExec, sqlExec, sqlPostExec);
            query = session.CreateSQLQuery(sqlCompleta);
            if (parametros.Any())
            {
                foreach (PropertyInfo pi in parametros)
                {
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
    }
}

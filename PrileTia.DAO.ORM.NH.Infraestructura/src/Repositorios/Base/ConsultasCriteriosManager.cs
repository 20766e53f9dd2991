/*
 * Builds and runs NHibernate Criteria queries that project properties of one or more mapped
 * entities into a result type T and filter them with simple comparisons. Both public methods run
 * the same sequence. ConfigCriterioConsulta creates the root criteria and joins the other tables
 * by alias, and ConfigSelectConsulta adds each table's projections and an alias-to-bean
 * transformer. ConfigFiltrosConsulta turns filters into restrictions while collecting problems in
 * a shared StringBuilder, and EjecutarConsulta runs the query only if that builder is still empty.
 */
using NHibernate;
using PrileTia.Utilidades.Generales.Entidades;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NHibernate.Transform;
using Dapper;
using System.Reflection;
using NHC = NHibernate.Criterion;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base
{
    public class ConsultasCriteriosManager
    {
        /// <summary>
        /// Session that creates every criteria; this class never opens, closes or disposes it.
        /// </summary>
        private ISession _session;

        public ConsultasCriteriosManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// The first entry with isRoot set becomes the root, and every other entry is joined under
        /// its alias. Each filter's aliasTabla must match one of those aliases, or the whole call
        /// throws.
        /// </summary>
        public List<T> GetConsultaMultipleTablas<T>(List<TablasCriterios> tablas
                                                    , List<FiltroConsulta> filtros,
                                                    bool retornarTodosCampos = false)
                                                    where T : class
        {
            // Shared by the filter step and the execution step, so every invalid filter is
            // reported together instead of stopping at the first one.
            StringBuilder errores = new StringBuilder();
            string nombreTabla = typeof(T).Name;
            ICriteria consulta = null;

            consulta = ConfigCriterioConsulta(tablas);

            ConfigSelectConsulta<T>(consulta, tablas, retornarTodosCampos);

            ConfigFiltrosConsulta(consulta, tablas, filtros, errores);

            var result = EjecutarConsulta<T>(consulta, errores);

            return result;
        }

        /// <summary>
        /// Queries one table by wrapping T in a single root entry, so filters must use that entry's
        /// alias. For example, with no aliasTabla given and T = Pedido, a filter needs aliasTabla
        /// "Pedido"; a filter with a null alias finds no table and is reported as an error.
        /// </summary>
        public List<T> GetConsultaTabla<T>(List<FiltroConsulta> filtros, Type tipoAtributoSelect = null, bool retornarTodosCampos = false, string aliasTabla = null) where T : class
        {
            List<TablasCriterios> tablas = new List<TablasCriterios>();
            StringBuilder errores = new StringBuilder();
            string nombreTabla = typeof(T).Name;
            if (aliasTabla == null) { aliasTabla = nombreTabla; }

            tablas.Add(new TablasCriterios()
            {
                tipoAtributoSelect = tipoAtributoSelect,
                tipoTabla = typeof(T),
                tabla = nombreTabla,
                alias = aliasTabla,
                isRoot = true,
                mostrarTodosCampos = retornarTodosCampos
            });

            ICriteria consulta = null;

            consulta = ConfigCriterioConsulta(tablas);

            ConfigSelectConsulta<T>(consulta, tablas, retornarTodosCampos);

            ConfigFiltrosConsulta(consulta, tablas, filtros, errores);

            var result = EjecutarConsulta<T>(consulta, errores);

            return result;

        }

        #region Privados

        /// <summary>
        /// Each non-root tabla is used as an association path for CreateAlias, so it must be
        /// reachable from the root entity.
        /// </summary>
        private ICriteria ConfigCriterioConsulta(List<TablasCriterios> tablas)
        {
            TablasCriterios tablaRaiz = tablas.Where(c => c.isRoot).FirstOrDefault();
            ICriteria consulta = _session.CreateCriteria(tablaRaiz.tabla, tablaRaiz.alias);

            foreach (TablasCriterios criterio in tablas.Where(c => !c.isRoot))
                consulta.CreateAlias(criterio.tabla, criterio.alias);

            return consulta;
        }

        /// <summary>
        /// Which properties are selected depends on each table's own mostrarTodosCampos flag and
        /// tipoAtributoSelect.
        /// </summary>
        private void ConfigSelectConsulta<T>(ICriteria consulta
                                            , List<TablasCriterios> tablas
                                            , bool retornarTodosCampos = false)
                                            where T : class
        {
            List<NHC.IProjection> proyeccionCampos = new List<NHC.IProjection>();
            foreach (TablasCriterios tabla in tablas)
                proyeccionCampos.AddRange(RepositoriosExtencion.SelectCampos(tabla.tipoTabla, tabla.tipoAtributoSelect, tabla.alias, tabla.mostrarTodosCampos, false));
            // Projections from all tables go into one list. AliasToBean then sets the T property
            // whose name equals each projection alias, so those aliases must match properties of
            // T.
            consulta.SetProjection(proyeccionCampos.ToArray());
            consulta.SetResultTransformer(Transformers.AliasToBean(typeof(T)));
        }

        private void ConfigFiltrosConsulta(ICriteria consulta, List<TablasCriterios> tablas
                                            , List<FiltroConsulta> filtros
                                            , StringBuilder errores)
        {
            foreach (FiltroConsulta filtro in filtros)
            {
                TablasCriterios tablaFiltro = tablas.Where(c => c.alias == filtro.aliasTabla).FirstOrDefault();

                if (tablaFiltro != null)
                {
                    // Builds the criteria path; for example, aliasTabla "p" and campo "Total" give
                    // "p.Total", while an empty alias gives just "Total".
                    var nombrePropiedad = (string.IsNullOrEmpty(filtro.aliasTabla) ? string.Empty : filtro.aliasTabla.Trim() + ".") + filtro.campo;

                    nombrePropiedad = nombrePropiedad.Trim();

                    object valorFiltro = null;

                    // The match is exact and case-sensitive against the public properties of the
                    // table's type, not of T.
                    var propiedad = tablaFiltro.tipoTabla.GetProperties().Where(c => c.Name == filtro.campo).FirstOrDefault();

                    if (propiedad != null)
                    {

                        Type tipoPropiedad = propiedad.PropertyType;

                        // For a generic type such as int?, the first generic argument is used, so
                        // a valor of "5" converts to the int 5.
                        if (propiedad.PropertyType.IsGenericType)
                            tipoPropiedad = propiedad.PropertyType.GetGenericArguments()[0];

                        // A value that cannot be converted throws here at once instead of being
                        // added to errores.
                        valorFiltro = Convert.ChangeType(filtro.valor, tipoPropiedad);


                        switch (filtro.tipo)
                        {
                            case "=": consulta.Add(NHC.Restrictions.Eq(nombrePropiedad, valorFiltro)); break;
                            case ">": consulta.Add(NHC.Restrictions.Gt(nombrePropiedad, valorFiltro)); break;
                            case "<": consulta.Add(NHC.Restrictions.Lt(nombrePropiedad, valorFiltro)); break;
                            case ">=": consulta.Add(NHC.Restrictions.Ge(nombrePropiedad, valorFiltro)); break;
                            case "<=": consulta.Add(NHC.Restrictions.Le(nombrePropiedad, valorFiltro)); break;
                            // Any other operator, such as "<>" or "like", adds no restriction; it
                            // only records an error, which later stops execution.
                            default: errores.AppendLine("Filtro no valido, operador no es valido"); break;
                        }
                    }
                    else
                    {
                        errores.AppendLine($"Filtro no valido, campo {filtro.campo} no es valido");
                    }

                }
                else
                {
                    errores.AppendLine($"Filtro no valido, alias {filtro.aliasTabla} no es valido");
                }
            }
        }

        private List<T> EjecutarConsulta<T>(ICriteria consulta, StringBuilder errores) where T : class
        {

            // With no errors the list is returned. Otherwise a single Exception carries every
            // message, one per line, and the query never reaches the database.
            if (errores.ToString() == string.Empty)
            {
                return consulta.List<T>().ToList();
            }
            else
            {
                throw new Exception(errores.ToString());
            }

        }

        #endregion
    }
}

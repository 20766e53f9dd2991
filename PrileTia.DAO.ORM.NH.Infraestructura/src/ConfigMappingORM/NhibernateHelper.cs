/*
 * Turns the connection settings held in a SessionFactoryManagerItem into a Fluent NHibernate
 * configuration. NhibernateHelper.GetMapper gathers mapping classes from assemblies and from an
 * explicit type list, and SessionFactoryManagerItem.GenerarClasesMapping merges them into the
 * item's listadoClasesMapping without repeating a class name. OpenFactory first runs
 * ArmarParametros, which fills keyConfiguracion, tipoBd, cnString and esquema from a repository
 * configuration element, then the optional MappingSettings callback, and only then asks the
 * ConfigCnxOrm singleton for the session factory. CreateSessionFactory chooses the dialect through
 * SetMotorBaseDatos, sets caching from useCache, registers each mapping class and sets the command
 * timeout.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using NHibernate;
using NHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Cfg;
using FluentNHibernate.Mapping;
using System.Data.SqlClient;
using NHibernate.Event;
using NHibernate.Tool.hbm2ddl;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.Utilidades.Generales.Excepciones;
using PrileTia.Utilidades.Generales.Extenciones;


namespace PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM
{
    /// <summary>
    /// Helper para generar configuraciones de nhibernate
    /// </summary>
    #pragma warning disable 1591
   public static class NhibernateHelper
    {
        #region GENERACION DINAMICA MAPPING NHIBERNATE

        /// <summary>
        /// Keeps the types that pass IsBaseType against the generic names of ClassMap&lt;&gt; and
        /// SubclassMap&lt;&gt;. When atributoMapping is given, a type must also carry an attribute
        /// of the same runtime type, and inherited attributes count; when it is null, every such
        /// type is kept. Input order is preserved, duplicates are not removed, and an empty list
        /// gives an empty result.
        /// </summary>
        private static List<Type> RecuperaTiposValidos(List<Type> tipos, Attribute atributoMapping = null)
        {
            bool isMapping = false;
            bool isMappingEntidad = false;
            if (atributoMapping != null) isMappingEntidad = true;


            List<Type> result = new List<Type>();

            foreach (Type tipo in tipos)
            {
                // Reset for each type so that a match on the previous type never carries over.
                isMapping = false;

                // Filtra que sea un tipo mapping de nhibernate
                if (tipo.IsBaseType(new string[] { typeof(ClassMap<>).Name, typeof(SubclassMap<>).Name }))
                {

                    // filtra por atributo de mapping si se indico
                    if (isMappingEntidad)
                    {
                        //Verificar que tenga el atributo de mapping
                        object[] attribute = tipo.GetCustomAttributes(atributoMapping.GetType(), true);
                        if (attribute != null && attribute.Count() > 0)
                            isMapping = true;

                    }
                    else
                    {
                        isMapping = true;
                    }

                    if (isMapping)
                        result.Add(tipo);
                }
            }
            return result;
        }



        /// <summary>
        /// Recupera las clases mapping de librerias y de un listado de clases
        /// </summary>
        /// <param name="listadoLibreriasMapping">Librerias con clases mapping</param>
        /// <param name="listadoClasesMapping">Clases mapping</param>
        /// <param name="atributoMapping">Atributo que deben tener las clases de las librerias</param>
        /// <returns></returns>
        public static List<Type> GetMapper(List<AssemblyName> listadoLibreriasMapping = null, List<Type> listadoClasesMapping = null, Attribute atributoMapping = null)
        {
            // Assembly types are filtered with atributoMapping, but the explicit classes are
            // filtered only by base type, so an explicit class does not need the attribute. A type
            // present in both sources appears twice in the result, and with both lists null or
            // empty the result is empty.
            List<Type> result = new List<Type>();

            List<Type> listadoTipos = new List<Type>();

            if (listadoLibreriasMapping != null && listadoLibreriasMapping.Any())
            {
                foreach (AssemblyName AssemblyNameMapping in listadoLibreriasMapping)
                {
                    // Assembly.Load throws if the name cannot be resolved, and GetTypes throws if
                    // a type in the assembly cannot be loaded; neither exception is caught here.
                    Assembly asm = Assembly.Load(AssemblyNameMapping);
                    listadoTipos.AddRange(asm.GetTypes());
                }

             
            }
            result.AddRange(RecuperaTiposValidos(listadoTipos, atributoMapping));

             // A fresh list keeps the assembly types out of the second, attribute-free pass.
             listadoTipos = new List<Type>();

             if (listadoClasesMapping != null && listadoClasesMapping.Any())
                 listadoTipos.AddRange(listadoClasesMapping);

            result.AddRange(RecuperaTiposValidos(listadoTipos, null));

           




            return result;
        }
        #endregion

        /// <summary>
        ///  Seteo de cnx de driver de aplicacion
        /// </summary>
        /// <param name="item">Objeto con informacion de configuracion de nhibernate</param>
        /// <returns></returns>
        public static IPersistenceConfigurer SetMotorBaseDatos(ISessionFactoryManagerItem item)
        {

            IPersistenceConfigurer conf = null;
            // Every supported engine gets the connection string, no reflection optimizer and SQL
            // logging through ShowSql. The default schema is applied only when esquema is not
            // blank, and the MySQL branch never applies it. TIPO_MOTOR_SQL.NONE, or any other
            // unlisted value, throws ArgumentException, so tipoBd must be set before this call.
            switch (item.tipoBd)
            {
                // FluentNHibernate.Cfg.Db.SQLSybaseAseConfiguration
                case TIPO_MOTOR_SQL.SYBASE:
                    SQLSybaseAseConfiguration configSybase = SQLSybaseAseConfiguration.SQLAse15
                                .ConnectionString(c => c
                                    .Is(item.cnString))
                                .UseReflectionOptimizer().DoNot
                                .ShowSql();

                    if (!string.IsNullOrWhiteSpace(item.esquema))
                        configSybase.DefaultSchema(item.esquema);

                    conf = configSybase;

                    break;

                // FluentNHibernate.Cfg.Db.MsSqlConfiguration
                
                case TIPO_MOTOR_SQL.SQL_SERVER:
                    MsSqlConfiguration config3 = MsSqlConfiguration.MsSql2008
                                      .ConnectionString(c => c
                                          .Is(item.cnString))
                                           .UseReflectionOptimizer().DoNot
                                .ShowSql();
                                   
                    if (!string.IsNullOrWhiteSpace(item.esquema))
                        config3.DefaultSchema(item.esquema);

                    conf = config3;
                    break;


                case TIPO_MOTOR_SQL.SQL_SERVER2012:
                     MsSqlConfiguration config4 = MsSqlConfiguration.MsSql2012
                        .ConnectionString(c => c
                         .Is(item.cnString))
                          .UseReflectionOptimizer().DoNot
                                .ShowSql();
                                    
                    if (!string.IsNullOrWhiteSpace(item.esquema))
                        config4.DefaultSchema(item.esquema);

                    conf = config4;
                    break;

                // FluentNHibernate.Cfg.Db.MySQLConfiguration
                case TIPO_MOTOR_SQL.MYSQL:

                    MySQLConfiguration config5 = MySQLConfiguration.Standard
                           .ConnectionString(c => c
                               .Is(item.cnString))
                                .UseReflectionOptimizer().DoNot
                                .ShowSql();

                    conf = config5;
                    break;

                default:
                    throw new ArgumentException("Tipo de base de datos no valido", "tipoBd");

            }

            return conf;
        }




        #region Creacion SessionFactory Nhibernate


        /// <summary>
        /// Creacion de session de configuracion
        /// </summary>
        /// <param name="item">Objeto con informacion de configuracion de nhibernate</param>
        /// <returns>Objeto session</returns>
        public static FluentConfiguration CreateSessionFactory(ISessionFactoryManagerItem item)
        {
          
            // Returns the FluentConfiguration, not a built session factory; the action passed to
            // ExposeConfiguration runs only when the caller builds it, so failures inside that
            // action are not caught here.
            IPersistenceConfigurer persistencia = null;
            FluentConfiguration result = null;

            try
            {
                persistencia = SetMotorBaseDatos(item);
                FluentConfiguration configuracion = null;

                // With useCache true, both the query cache and the second-level cache are switched
                // on; otherwise each one is switched off with its own Cache call.
                if (item.useCache == true)
                {
                    configuracion = Fluently.Configure()
                        .Cache(c => c.UseQueryCache()
                        .UseSecondLevelCache())
                        .Database(persistencia);
                }
                else
                {
                    configuracion = Fluently.Configure()
                        .Cache(c => c.Not.UseSecondLevelCache())
                        .Cache(c => c.Not.UseQueryCache())
                        .Database(persistencia);                        
                }


                // Every entry of listadoClasesMapping is added as a fluent mapping without further
                // filtering, so assembly classes appear only if GenerarClasesMapping has already
                // merged them. A null list throws here, and the last catch wraps that error in
                // PrileTiaException.
                if (item.listadoClasesMapping.Any())
                    configuracion = configuracion.Mappings(map => item.listadoClasesMapping.ForEach(clase =>
                    {
                        map.FluentMappings.Add(clase);
                    }));

                result = configuracion.ExposeConfiguration(new Action<Configuration>(
                    (cfg) =>
                    {
                      // SchemaExport.Create with both flags false neither writes the DDL script to
                      // standard output nor executes it against the database.
                      SchemaExport sexport=   new SchemaExport(cfg);
                      sexport.Create(false,false);

                      // CommandTimeout is read as minutes and stored as seconds, with null counted
                      // as 5. Example: null gives 5 minutes, which is 300 seconds; 2 gives 120; 0
                      // or a negative value gives 0.
                      double seg = (item.CommandTimeout??5)>0?TimeSpan.FromMinutes(item.CommandTimeout??5).TotalSeconds:0;
                      cfg.SetProperty("command_timeout", string.Concat(seg));

                    }));
            }
            catch (FluentConfigurationException ex)
            {
                // Fluent NHibernate wraps configuration errors, so the inner exception is rethrown
                // when there is one. Mapping and argument errors, such as an unsupported tipoBd,
                // pass through unchanged.
                if (ex.InnerException != null)
                    throw ex.InnerException;
                throw ex;
            }
            catch (NHibernate.MappingException ex)
            {
                throw ex;
            }
            catch (ArgumentException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure is wrapped in PrileTiaException keeping the original as inner
                // exception.
                throw new PrileTiaException(ex.Message, ex);
            }
            
            return result;

        }
        #endregion
    }

    /// <summary>
    /// Holds one connection's settings, its mapping classes and, once opened, its session factory.
    /// The constructor defaults are a CommandTimeout of 5 minutes, caching on, tipoBd NONE and
    /// empty mapping lists, so those lists are not null unless a caller replaces them.
    /// </summary>
    public class SessionFactoryManagerItem : ISessionFactoryManagerItem
    {
        ArchivoConfig.RepositorioElement _configXml;

        public string keyFactory { get; set; }
        public string keyConfiguracion { get; set; }
        public bool useCache { get; set; }
        public string nombreCnx { get; set; }

        public SessionFactoryManagerItem()
        {
            listadoLibreriasMapping = new List<AssemblyName>();
            listadoClasesMapping = new List<Type>();
            CommandTimeout = 5;
            useCache = true;
            tipoBd = TIPO_MOTOR_SQL.NONE;
        }

        public TIPO_MOTOR_SQL tipoBd { get; set; }
        public string cnString { get; set; }

        public virtual string esquema { get; set; }
        public List<AssemblyName> listadoLibreriasMapping { get; set; }
        public List<Type> listadoClasesMapping { get; set; }
        public Attribute atributoMapping { get; set; }
        public ISessionFactory factorySession { get; set; }
        public ISession session { get; set; }
        public FluentConfiguration configuracion { get; set; }
        public int? CommandTimeout { get; set; }
        public ArchivoConfig.RepositorioElement configuracionXML
        {
            get { return _configXml; }
            set { _configXml = value; }
        }


        /// <summary>
        /// Two items are equal when GetNombreCnx returns the same text for both. That call can
        /// assign a new GUID to keyFactory and fill keyConfiguracion, so comparing two items
        /// changes them. Two items with a blank keyFactory do not compare equal, because each one
        /// receives its own GUID.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            ISessionFactoryManagerItem item = obj as ISessionFactoryManagerItem;

            if (item == null)
                return false;

            if (this.GetNombreCnx() == item.GetNombreCnx())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Because GetNombreCnx fixes keyFactory on its first call, the hash stays the same
        /// afterwards unless keyFactory or keyConfiguracion is changed, for instance by
        /// ArmarParametros.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the connection name that Equals compares.
            return GetNombreCnx().GetHashCode();
        }

        /// <summary>
        /// Merges into this item's own listadoClasesMapping and discards the returned list of newly
        /// added types.
        /// </summary>
        public virtual void GenerarClasesMapping()
        {

            GenerarClasesMapping(this.listadoLibreriasMapping, this.listadoClasesMapping, atributoMapping);

        }




        /// <summary>
        /// Foreign types are considered before those found by GetMapper. A type is appended only
        /// when no class with the same simple Name is already listed, and the returned list holds
        /// just the appended types. Example: listadoClasesMapping holds AMap, GetMapper finds AMap
        /// and BMap, and the foreign list is CMap; CMap and BMap are appended and returned, while
        /// AMap is skipped.
        /// </summary>
        public virtual List<Type>  GenerarClasesMapping(List<AssemblyName> listadoLibreriasMapping, List<Type> listadoClasesMapping, Attribute atributoMapping, List<Type> listadoClasesMappingForeign=null)
        {
            List<Type> result = new List<Type>();

            List<Type> listadoClasesEncontradas = NhibernateHelper.GetMapper(listadoLibreriasMapping, listadoClasesMapping, atributoMapping);
            List<Type> listadoClasesMappingAdicionar = new List<Type>();

            if (listadoClasesMappingForeign != null)
                listadoClasesMappingAdicionar.AddRange(listadoClasesMappingForeign);

            if (listadoClasesEncontradas != null && listadoClasesEncontradas.Any()) 
                listadoClasesMappingAdicionar.AddRange(listadoClasesEncontradas);

            if (listadoClasesMappingAdicionar != null && listadoClasesMappingAdicionar.Any())
            {
                foreach (Type tipo in listadoClasesMappingAdicionar)
                {

                    // Matching on Name rather than FullName means two mapping classes with the
                    // same name in different namespaces cannot both be registered; whichever is
                    // listed first is kept.
                    bool existe=listadoClasesMapping.Any(c=>c.Name==tipo.Name);

                    if(!existe)
                    {
                        listadoClasesMapping.Add(tipo);
                         result.Add(tipo);
                    }
                }
            }

            return result;




        }

        /// <summary>
        /// Adds directly to the class list and bypasses the base-type filter of GetMapper;
        /// CreateSessionFactory still registers the type.
        /// </summary>
        public virtual void AddLibreriaMapping(Type tipo)
        {

            this.listadoClasesMapping.Add(tipo);

        }

        public virtual void AddLibreriaMapping(IEnumerable<Type> tipos)
        {

            this.listadoClasesMapping.AddRange(tipos);

        }
       

        /// <summary>
        /// Each name is loaded with Assembly.Load, which throws for an unknown name. Only the
        /// AssemblyName is kept, and GetMapper loads the assembly again when the mapping classes
        /// are generated.
        /// </summary>
        public virtual void AddLibreriaMapping(string[] nombresLibreriasMapping)
        {
            foreach (string item in nombresLibreriasMapping)
            {
                Assembly asm = Assembly.Load(item);
                this.listadoLibreriasMapping.Add(asm.GetName());
            }

        }


    
        /// <summary>
        /// Does nothing when a factory already exists. Otherwise ArmarParametros fills tipoBd and
        /// cnString, then MappingSettings runs on the final settings, and the factory is created
        /// last.
        /// </summary>
        public void OpenFactory(ISessionFactoryManagerItem conf)
        {

            if (conf.factorySession == null)
            {
                conf.ArmarParametros();
                if (conf.MappingSettings != null)
                    conf.MappingSettings();

                conf.factorySession = Utilidades.Generales.Patterns.SingletonProvider<ConfigCnxOrm>.Instance.CreateSessionHibernateFactory(conf);
            }
        }

        public void OpenFactory()
        {

            OpenFactory(this);



        }


        /// <summary>
        /// When no configuration element is set, one is built from cnString and tipoBd if both are
        /// present; otherwise it is looked up by the name in keyConfiguracion. keyConfiguracion,
        /// tipoBd and cnString are then always overwritten from the element, while esquema is taken
        /// from it only when still blank.
        /// </summary>
        public virtual void ArmarParametros()
        {
            if (this.configuracionXML == null)
            {
                if (!string.IsNullOrWhiteSpace(this.cnString) && this.tipoBd != TIPO_MOTOR_SQL.NONE)
                    this.configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromCnxString(this.cnString, this.tipoBd);
                else
                {
                    string clave = this.keyConfiguracion;
                    this.configuracionXML = ConfiguracionHelper.SetConfiguracionRepositorioFromNameCnx(ref clave);
                }


            }

            this.keyConfiguracion = this.configuracionXML.Name;
            // GetValueFromString matches the MotorBD text to an enum name, ignoring case, and
            // returns NONE when nothing matches; SetMotorBaseDatos later rejects NONE.
            this.tipoBd = Constantes.EnumExtensionsNH.GetValueFromString(this.configuracionXML.MotorBD);
            this.cnString = configuracionXML.connectionString;


            if (string.IsNullOrWhiteSpace(esquema))
                if (this.configuracionXML != null && !string.IsNullOrWhiteSpace(this.configuracionXML.esquema))
                    esquema = configuracionXML.esquema;


        }
        
        public virtual Action MappingSettings { get;  set; }

        /// <summary>
        /// Builds the name as keyFactory, an underscore, then keyConfiguracion, and caches it in
        /// nombreCnx. Example: "orders" and "Main" give "orders_Main"; a blank keyConfiguracion
        /// with no configuration element leaves the second part empty, as in "orders_".
        /// </summary>
        public virtual string GetNombreCnx()
        {
            // A blank keyFactory is replaced by a GUID, which then stays on the item.
            if (string.IsNullOrWhiteSpace(keyFactory))
                keyFactory = Guid.NewGuid().ToString();

            if (string.IsNullOrWhiteSpace(keyConfiguracion))
                this.keyConfiguracion = this.configuracionXML?.Name;

            nombreCnx = string.Format("{0}_{1}", keyFactory, keyConfiguracion);
            return nombreCnx;
        }
    }
}
#pragma warning restore 1591

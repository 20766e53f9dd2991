/*
 * Holds the NHibernate entities, their Fluent mappings, plain result types and three repository
 * subclasses that the DAO tests open, each in a different way. Product rows reference a category
 * through CategoriaId. The DescTituloMapExcel titles give the column aliases that criteria queries
 * map back onto properties.
 */
using FluentNHibernate.Mapping;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfigMappingORM;
using PrileTia.DAO.ORM.NH.Infraestructura.Constantes;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.Utilidades.Generales.Atributos;

namespace PrileTia.Tests.DAO
{
    public class Categoria
    {
        /// <summary>
        /// CategoriaMap uses an assigned generator, so callers set the Id themselves, as the tests
        /// do with 10 and 11.
        /// </summary>
        public virtual int Id { get; set; }
        [DescTituloMapExcel("NombreCategoria")]
        public virtual string Nombre { get; set; }
    }

    public class Producto
    {
        /// <summary>
        /// Filled from the identity column on insert, per ProductoMap.
        /// </summary>
        public virtual int Id { get; set; }
        /// <summary>
        /// The attribute titles this property NombreProducto, matching the property of
        /// ProductoCategoria when tables are joined by criteria.
        /// </summary>
        [DescTituloMapExcel("NombreProducto")]
        public virtual string Nombre { get; set; }
        public virtual decimal Precio { get; set; }
        [AttrIgnoreCampo]
        public virtual Categoria Categoria { get; set; }
    }

    public class ProductoMap : ClassMap<Producto>
    {
        public ProductoMap()
        {
            Table("Producto");
            Id(x => x.Id).GeneratedBy.Identity();
            Map(x => x.Nombre);
            Map(x => x.Precio);
            References(x => x.Categoria).Column("CategoriaId");
        }
    }

    public class CategoriaMap : ClassMap<Categoria>
    {
        public CategoriaMap()
        {
            Table("Categoria");
            Id(x => x.Id).GeneratedBy.Assigned();
            Map(x => x.Nombre);
        }
    }

    public class ProductoCategoria
    {
        /// <summary>
        /// These property names equal the DescTituloMapExcel titles on Producto.Nombre and
        /// Categoria.Nombre, which is how joined criteria results fill them.
        /// </summary>
        public string NombreProducto { get; set; }
        public string NombreCategoria { get; set; }
    }

    /// <summary>
    /// Unmapped shape for Dapper and native SQL results; its property names must match the selected
    /// column names.
    /// </summary>
    public class ProductoPrecio
    {
        public string Nombre { get; set; }
        public decimal Precio { get; set; }
    }

    /// <summary>A repository as the auth service writes them: over RepositorioNHibernate2 with its own factory key.</summary>
    public class RepositorioPruebas : RepositorioNHibernate2
    {
        /// <summary>
        /// keyFactory takes the class name rather than the clave value passed for the
        /// configuration.
        /// </summary>
        public RepositorioPruebas(string clave = "Pruebas")
            : base(new SessionFactoryManagerItem2(clave) { keyFactory = nameof(RepositorioPruebas) })
        {
        }

        public IRepositorioEntity<Producto> Productos { get; set; }

        public IRepositorioEntity<Categoria> Categorias { get; set; }

        protected override void ConfigMapping()
        {
            // Adds the two maps only while the mapping list is empty, so a repeated ConfigMapping
            // call does not register them twice.
            if (Configuracion.listadoClasesMapping.Count == 0)
                AddLibreriaMapping(new[] { typeof(ProductoMap), typeof(CategoriaMap) });
        }
    }

    /// <summary>A repository over RepositorioNHibernate built from a connection string of its own.</summary>
    public class RepositorioPorCadena : RepositorioNHibernate
    {
        /// <summary>
        /// Reads the Pruebas connection string and appends a 7 second timeout, which a test reads
        /// back from the session's connection; keyConfiguracion is passed as null.
        /// </summary>
        public RepositorioPorCadena() : base(ConfiguracionHelper.SetConfiguracionRepositorioFromName("Pruebas").connectionString + ";Connection Timeout=7", keyConfiguracion: null)
        {
            // The engine type is set here by hand rather than coming from a configuration key.
            tipoMotorSQL = TIPO_MOTOR_SQL.MYSQL;
            AddLibreriaMapping(new[] { typeof(ProductoMap), typeof(CategoriaMap) });
        }
    }

    /// <summary>A repository over RepositorioNHibernate, found from its configuration key.</summary>
    public class RepositorioClasico : RepositorioNHibernate
    {
        public RepositorioClasico() : base("Pruebas")
        {
            // Maps are added on every construction, without the empty-list check that
            // RepositorioPruebas makes.
            AddLibreriaMapping(new[] { typeof(ProductoMap), typeof(CategoriaMap) });
        }

        public IRepositorioEntity<Producto> Productos { get; set; }
    }
}

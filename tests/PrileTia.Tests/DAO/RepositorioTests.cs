/*
 * Runs the NHibernate repositories from Modelo.cs against the database. The tests cover
 * transactions, entity CRUD, object writes, stored procedures, criteria queries, native SQL and
 * direct commands. They also cover a stateless session, culture-independent value formatting and
 * closing the cached factories. Each test gets a fresh class instance whose constructor clears
 * Producto, so it starts from an empty product table; rows are inserted with BaseDatos.Ejecutar or
 * the repository and checked back through either path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrileTia.DAO.ORM.NH.Infraestructura.Extenciones;
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.DAO.ORM.NH.Infraestructura.Servicios;
using PrileTia.Utilidades.Generales.Entidades;
using PrileTia.Utilidades.Generales.Atributos;
using Xunit;

namespace PrileTia.Tests.DAO
{
    /// <summary>
    /// Used by RepositorioClasico_ServicioYComandosDirectos, which reaches the repository through
    /// the Repositorio getter and disposes the service at the end.
    /// </summary>
    public class ServicioPruebas : ServicioBase
    {
        private RepositorioClasico _repositorio;

        public RepositorioClasico Repositorio { get { return _repositorio; } }
    }

    public class ParametroPrecio
    {
        public decimal Precio { get; set; }
    }

    public class ParametroCategoria
    {
        /// <summary>
        /// The attribute renames the property pCategoria when a call is built with
        /// DescTituloMapExcel as the parameter attribute type.
        /// </summary>
        [DescTituloMapExcel("pCategoria")]
        public int Categoria { get; set; }
    }

    public class ParametroSalida
    {
        [DescTituloMapExcel("Id")]
        public int Id { get; set; }
        [DescTituloMapExcel("Total,OUTPUT")]
        public int Total { get; set; }
    }

    [Collection("BD")]
    public class RepositorioTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so this delete runs before each test.
        /// </summary>
        public RepositorioTests()
        {
            BaseDatos.LimpiarProductos();
        }

        [Fact]
        public void Repositorio2_TransaccionConfirmadaYRevertida()
        {
            using (var repo = new RepositorioPruebas())
            {
                // The first unit is committed and the second rolled back on the same repository;
                // the counts after disposal show that only the committed row reached the database.
                repo.BeginTransaction();
                repo.InsertarRegistro(new Producto { Nombre = "confirmado", Precio = 1 });
                repo.CommitTransaction();

                repo.BeginTransaction();
                repo.InsertarRegistro(new Producto { Nombre = "revertido", Precio = 2 });
                repo.RollBackTransaction();
            }

            Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Producto WHERE Nombre = 'confirmado'"));
            Assert.Equal(0L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Producto WHERE Nombre = 'revertido'"));
        }

        [Fact]
        public void Repositorio2_CrudDeEntidades()
        {
            using (var repo = new RepositorioPruebas())
            {
                // Category 1 must already exist; the product keeps a reference to it through
                // CategoriaId.
                var bebidas = repo.Categorias.GetById(1);
                var p = new Producto { Nombre = "agua", Precio = 2, Categoria = bebidas };
                repo.Productos.Insertar(p);
                repo.Productos.Insertar(new List<Producto> { new Producto { Nombre = "pan", Precio = 3 }, new Producto { Nombre = "leche", Precio = 5 } });

                // Changing the loaded object and calling Actualizar moves agua from 2 to 4, and
                // every later filter depends on that price.
                p.Precio = 4;
                repo.Productos.Actualizar(p);
                Assert.True(repo.Productos.Exists(p.Id));
                Assert.True(repo.Productos.Exists(x => x.Nombre == "pan"));
                Assert.Equal(4m, repo.Productos.QueryFirstOrDefault(x => x.Nombre == "agua").Precio);
                // Prices are now agua 4, pan 3 and leche 5, so only leche is above 4.
                Assert.Equal(new[] { "leche" }, repo.Productos.GetList(x => x.Precio > 4).Select(x => x.Nombre));

                // Native SQL with the NHibernate :Precio placeholder, filled from the property of
                // the same name on the parameter object; ordered by price it yields agua (4) then
                // leche (5).
                var porSql = repo.Productos.GetList("SELECT Id, Nombre, Precio FROM Producto WHERE Precio >= :Precio ORDER BY Precio", new ParametroPrecio { Precio = 4 });
                Assert.Equal(new[] { "agua", "leche" }, porSql.Select(x => x.Nombre));
                // Without ORDER BY only leche qualifies; the >= query with ordering must return
                // its first row, agua.
                Assert.Equal("leche", repo.Productos.QueryFirstOrDefault("SELECT Id, Nombre, Precio FROM Producto WHERE Precio > :Precio", new ParametroPrecio { Precio = 4 }).Nombre);
                Assert.Equal("agua", repo.Productos.QueryFirstOrDefault("SELECT Id, Nombre, Precio FROM Producto WHERE Precio >= :Precio ORDER BY Precio", new ParametroPrecio { Precio = 4 }).Nombre);

                // Removes pan (3), leaving agua and leche; agua is then deleted through the
                // freshly loaded entity.
                repo.Productos.Borrar(x => x.Precio < 4);
                Assert.Equal(2, repo.Productos.GetList().Count());
                repo.Productos.Borrar(repo.Productos.GetById(p.Id));
                Assert.False(repo.Productos.Exists(p.Id));
            }
        }

        [Fact]
        public void Repositorio2_EscriturasDeObjetos()
        {
            using (var repo = new RepositorioPruebas())
            {
                var p = new Producto { Nombre = "cafe", Precio = 7 };
                // InsertarRegistro gives p its identity, so the later calls find the same row:
                // cafe is updated to 8 and te is inserted, giving two rows.
                repo.InsertarRegistro(p);
                p.Precio = 8;
                repo.ActualizarRegistro(p);
                repo.InsertarActualizarRegistro(new List<object> { p, new Producto { Nombre = "te", Precio = 6 } });
                Assert.Equal(8m, BaseDatos.Ejecutar("SELECT Precio FROM Producto WHERE Nombre = 'cafe'"));
                Assert.Equal(2L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Producto"));

                // Deleting the object leaves only te.
                repo.EliminarRegistro(p);
                Assert.Equal(1L, BaseDatos.Ejecutar("SELECT COUNT(*) FROM Producto"));
            }
        }

        [Fact]
        public void ProcedimientosConParametrosDeEntradaYSalida()
        {
            // Fixture: a (1) and b (5) in category 1, c (9) in category 2.
            BaseDatos.Ejecutar("INSERT INTO Producto (Nombre, Precio, CategoriaId) VALUES ('a', 1, 1), ('b', 5, 1), ('c', 9, 2)");
            using (var repo = new RepositorioPruebas())
            {
                // SetSqlExec and SetSqlPostExec wrap the parameter list taken from
                // ParametroPrecio, so the call reads as CALL sp_productos_desde(...); with 5 the
                // procedure returns b and c.
                var lista = repo.StoreProcedureNormalParam<ProductoPrecio>().SetSqlExec("CALL sp_productos_desde(").SetSqlPostExec(")").ExecList(new ParametroPrecio { Precio = 5 });
                Assert.Equal(new[] { "b", "c" }, lista.Select(x => x.Nombre));

                // With DescTituloMapExcel as the attribute type the parameter is named pCategoria;
                // SetCampoScalar picks the total column, and category 1 holds a and b, hence 2.
                long total = repo.StoreProcedureNormalParam<long>(typeof(DescTituloMapExcel)).SetSqlExec("CALL sp_contar_categoria(").SetSqlPostExec(")").SetCampoScalar("total").ExecScalar(new ParametroCategoria { Categoria = 1 });
                Assert.Equal(2L, total);
                // The same call typed as long? checks that a nullable scalar converts too.
                long? nulable = repo.StoreProcedureNormalParam<long?>(typeof(DescTituloMapExcel)).SetSqlExec("CALL sp_contar_categoria(").SetSqlPostExec(")").SetCampoScalar("total").ExecScalar(new ParametroCategoria { Categoria = 1 });
                Assert.Equal(2L, nulable);
                // A null parameter object with no pre or post text runs the SQL exactly as given.
                var sinEntrada = repo.StoreProcedureNormalParam<ProductoPrecio>().SetSqlExec("SELECT Nombre, Precio FROM Producto WHERE Precio > 4 ORDER BY Precio").ExecList(null);
                Assert.Equal(new[] { "b", "c" }, sinEntrada.Select(x => x.Nombre));

                // GetQuerySql only builds the text, joining the pre, exec, parameter and post
                // pieces with double spaces, as the expected string spells out.
                string sql = repo.StoreProcedureWithOutputParam<int>(typeof(DescTituloMapExcel)).SetSqlPreExec("DECLARE @Total INT").SetSqlExec("EXEC sp_total").SetSqlPostExec("SELECT @Total Total").GetQuerySql(new ParametroSalida { Id = 3 });
                Assert.Equal("DECLARE @Total INT  EXEC sp_total  @Id=:Id, @Total=@Total  OUTPUT  SELECT @Total Total", sql);
            }
        }

        [Fact]
        public void ConsultasPorCriterios()
        {
            // jugo (3) and soda (6) are in category 1, arroz (4) in category 2.
            BaseDatos.Ejecutar("INSERT INTO Producto (Nombre, Precio, CategoriaId) VALUES ('jugo', 3, 1), ('arroz', 4, 2), ('soda', 6, 1)");
            using (var repo = new RepositorioPruebas())
            {
                // A single filter on alias p, Precio >= 4, with p as the root alias; the results
                // are sorted before comparing because no order is requested.
                var caros = repo.ConsultasCriterios().GetConsultaTabla<Producto>(new List<FiltroConsulta> { new FiltroConsulta { aliasTabla = "p", campo = "Precio", valor = "4", tipo = ">=" } }, null, true, "p");
                Assert.Equal(new[] { "arroz", "soda" }, caros.Select(x => x.Nombre).OrderBy(x => x));

                // Producto is the root aliased p, and Categoria joins through the p.Categoria path
                // as c; DescTituloMapExcel on each table selects the columns that land in
                // ProductoCategoria.
                var tablas = new List<TablasCriterios>
                {
                    new TablasCriterios { tipoTabla = typeof(Producto), tipoAtributoSelect = typeof(DescTituloMapExcel), tabla = "Producto", alias = "p", isRoot = true },
                    new TablasCriterios { tipoTabla = typeof(Categoria), tipoAtributoSelect = typeof(DescTituloMapExcel), tabla = "p.Categoria", alias = "c" },
                };
                // Filtering on c.Nombre = Bebidas expects category 1 to carry that name, which
                // gives jugo and soda.
                var bebidas = repo.ConsultasCriterios().GetConsultaMultipleTablas<ProductoCategoria>(tablas, new List<FiltroConsulta> { new FiltroConsulta { aliasTabla = "c", campo = "Nombre", valor = "Bebidas", tipo = "=" } });
                Assert.Equal(new[] { "jugo", "soda" }, bebidas.Select(x => x.NombreProducto).OrderBy(x => x));
                Assert.All(bebidas, x => Assert.Equal("Bebidas", x.NombreCategoria));

                // Both filters are bad, <> as an operator and x as an alias not in the query, and
                // the single exception message must report both problems.
                var error = Assert.Throws<Exception>(() => repo.ConsultasCriterios().GetConsultaTabla<Producto>(new List<FiltroConsulta> { new FiltroConsulta { aliasTabla = "p", campo = "Precio", valor = "1", tipo = "<>" }, new FiltroConsulta { aliasTabla = "x", campo = "Precio", valor = "1", tipo = "=" } }, null, true, "p"));
                Assert.Contains("operador no es valido", error.Message);
                Assert.Contains("alias x no es valido", error.Message);
            }
        }

        [Fact]
        public void SqlNativo_ParametrosListaDinamicaYObjetos()
        {
            BaseDatos.Ejecutar("INSERT INTO Producto (Nombre, Precio) VALUES ('x', 10), ('y', 20)");
            using (var repo = new RepositorioPruebas())
            {
                // SetParameters fills :Precio from the object, and DynamicList returns rows read
                // as dynamic: here x (10) and y (20), both above 5.
                var filas = repo.Session.CreateSQLQuery("SELECT Nombre, Precio FROM Producto WHERE Precio > :Precio ORDER BY Precio").SetParameters(new ParametroPrecio { Precio = 5 }).DynamicList();
                Assert.Equal(new[] { "x", "y" }, filas.Select(f => (string)((dynamic)f).Nombre));

                // MappingToObject maps columns onto ProductoPrecio by name; only y at 20 is above
                // 15.
                var objetos = repo.Session.CreateSQLQuery("SELECT Nombre, Precio FROM Producto WHERE Precio > 15").MappingToObject<ProductoPrecio>().List<ProductoPrecio>();
                Assert.Equal(20m, Assert.Single(objetos).Precio);
            }
        }

        [Fact]
        public void RepositorioClasico_ServicioYComandosDirectos()
        {
            using (var servicio = new ServicioPruebas())
            {
                var repo = servicio.Repositorio;
                // Inserted outside any transaction, so the rollback below removes only descartado
                // and the count stays 1.
                repo.Productos.Insertar(new Producto { Nombre = "clasico", Precio = 1 });
                repo.BeginTransaction();
                repo.Productos.Insertar(new Producto { Nombre = "descartado", Precio = 1 });
                repo.RollBackTransaction();

                Assert.Equal(1L, Convert.ToInt64(repo.EjecutarComandoScalar("SELECT COUNT(*) FROM Producto")));
                // Sets every row to 9, which the reader and DataTable checks then read back.
                repo.EjecutarComando("UPDATE Producto SET Precio = 9");
                // The reader is disposed before the next command runs on the repository.
                using (var lector = repo.EjecutarComandoReader("SELECT Nombre, Precio FROM Producto"))
                {
                    Assert.True(lector.Read());
                    Assert.Equal("clasico", lector.GetString(0));
                    Assert.Equal(9m, lector.GetDecimal(1));
                }
                var tabla = repo.EjecutarComandoDataTable("SELECT Nombre, Precio FROM Producto");
                Assert.Equal("clasico", Assert.Single(tabla.Rows.Cast<System.Data.DataRow>())["Nombre"]);
                Assert.Equal(9m, tabla.Rows[0]["Precio"]);
            }
        }

        [Fact]
        public void RepositorioPorCadena_UsaSuCadenaYLaSesionSinEstadoGuarda()
        {
            using (var repo = new RepositorioPorCadena())
            {
                // Shows that the timeout appended in RepositorioPorCadena's constructor reached
                // the connection.
                Assert.Equal(7, repo.Session.Connection.ConnectionTimeout);
                // A stateless session from the repository's factory backs an entity repository
                // directly; the second argument is null.
                using (var sinEstado = repo.Factory.OpenStatelessSession())
                {
                    var productos = new RepositorioNHibernateEntity<Producto>(sinEstado, null);
                    var p = new Producto { Nombre = "sin estado", Precio = 1 };
                    // The first call inserts and sets p.Id; the second, with the price changed to
                    // 2, must update that row, which is read after both sessions are closed.
                    productos.InsertarOrActualizar(p);
                    p.Precio = 2;
                    productos.InsertarOrActualizar(p);
                }
            }
            Assert.Equal(2m, BaseDatos.Ejecutar("SELECT Precio FROM Producto WHERE Nombre = 'sin estado'"));
        }

        [Fact]
        public void GetValorCampo_NumerosConPuntoEnCualquierCultura()
        {
            var cultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            // es-CO formats decimals with a comma, so the expected 10.5 shows that GetValorCampo
            // writes numbers with a point whatever the thread culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-CO");
            try
            {
                Assert.Equal("10.5", RepositoriosExtencion.GetValorCampo(typeof(ParametroPrecio).GetProperty("Precio"), new ParametroPrecio { Precio = 10.5m }));
            }
            finally
            {
                // Restores the culture so later tests on this thread are unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = cultura;
            }
        }

        [Fact]
        public void CerrarConexiones_CierraLasFabricasEnCache()
        {
            var repo = new RepositorioPruebas();
            // The factory is kept so it can be checked after the static close.
            var fabrica = repo.Factory;

            // Closes the cached factories, including the one just opened.
            RepositoriosExtencion.CerrarConexiones();

            Assert.True(fabrica.IsClosed);
            // A repository created afterwards must get an open factory rather than the closed one.
            using (var nuevo = new RepositorioPruebas())
                Assert.False(nuevo.Factory.IsClosed);
        }
    }
}

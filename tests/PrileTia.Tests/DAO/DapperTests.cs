/*
 * Exercises RepositorioDapper and RepositorioEntityDapper against the Pruebas connection. It
 * covers raw SQL writes and reads with parameter objects, a rolled-back transaction, and
 * table-level CRUD keyed by Id. Both tests sit in the BD collection, so xUnit never runs them in
 * parallel with the other tests of that collection.
 */
using System.Linq;
using PrileTia.DAO.ORM.NH.Infraestructura.ConfiguracionORM;
using PrileTia.DAO.ORM.NH.Infraestructura.Respositorios;
using Xunit;

namespace PrileTia.Tests.DAO
{
    [Collection("BD")]
    public class DapperTests
    {
        [Fact]
        public void RepositorioDapper_ConsultasYTransaccion()
        {
            BaseDatos.LimpiarProductos();
            using (var repo = new RepositorioDapper(new ConfiguracionConexion("Pruebas")))
            {
                repo.Execute("INSERT INTO Producto (Nombre, Precio) VALUES (@Nombre, @Precio)", new ProductoPrecio { Nombre = "d1", Precio = 3 });
                // Only the d2 insert falls inside the transaction, so after the rollback d1 is the
                // single row that the next three asserts expect.
                repo.BeginTransaccion();
                repo.Execute("INSERT INTO Producto (Nombre, Precio) VALUES (@Nombre, @Precio)", new ProductoPrecio { Nombre = "d2", Precio = 4 });
                repo.RollBackTransaccion();

                Assert.Equal(new[] { "d1" }, repo.Query<ProductoPrecio>("SELECT Nombre, Precio FROM Producto").Select(x => x.Nombre));
                Assert.Equal(3m, repo.QueryFirstOrDefault<ProductoPrecio>("SELECT Nombre, Precio FROM Producto WHERE Nombre = @Nombre", new ProductoPrecio { Nombre = "d1" }).Precio);
                Assert.Single(repo.Query("SELECT * FROM Producto"));

                // The (int?) cast is needed because an anonymous type member cannot be initialised
                // with a bare null; CategoriaId is then sent as NULL.
                repo.Execute("INSERT INTO Producto (Nombre, Precio, CategoriaId) VALUES (@Nombre, @Precio, @CategoriaId)", new { Nombre = "d3", Precio = 6m, CategoriaId = (int?)null });
                // An ExpandoObject passed as object checks that dictionary-style parameters
                // holding a null bind as well; the price 7 is written inline.
                dynamic sinCategoria = new System.Dynamic.ExpandoObject();
                sinCategoria.Nombre = "d4";
                sinCategoria.CategoriaId = null;
                repo.Execute("INSERT INTO Producto (Nombre, Precio, CategoriaId) VALUES (@Nombre, 7, @CategoriaId)", (object)sinCategoria);
                // Dapper sends the enum as its integer, Friday being 5, so the count takes d3 (6)
                // and d4 (7), both without a category; d1 at 3 is below it.
                Assert.Equal(2L, repo.ExecuteScalar<long>("SELECT COUNT(*) FROM Producto WHERE CategoriaId IS NULL AND Precio > @Dia", new { Dia = System.DayOfWeek.Friday }));
            }
        }

        [Fact]
        public void RepositorioEntityDapper_CrudPorTablaYClave()
        {
            // Rows with Id below 10 are kept, and the final count of 2 expects exactly two of
            // them.
            BaseDatos.Ejecutar("DELETE FROM Categoria WHERE Id >= 10");
            using (var repo = new RepositorioDapper(new ConfiguracionConexion("Pruebas")))
            {
                // Wraps the same RepositorioDapper, so every call goes over one connection; the
                // SQL given is the INSERT for Categoria.
                var categorias = new RepositorioEntityDapper<Categoria>(repo, "INSERT INTO Categoria (Id, Nombre) VALUES (@Id, @Nombre)");
                categorias.Insertar(new Categoria { Id = 10, Nombre = "Aseo" });
                // Id 10 already exists, so this call must update its name; Id 11 does not, so the
                // next call must insert it.
                categorias.InsertarOrActualizar(new Categoria { Id = 10, Nombre = "Limpieza" });
                categorias.InsertarOrActualizar(new Categoria { Id = 11, Nombre = "Frutas" });

                Assert.Equal("Limpieza", categorias.GetById(10).Nombre);
                Assert.True(categorias.Exists(x => x.Nombre == "Frutas"));
                Assert.Equal(11, categorias.QueryFirstOrDefault("SELECT * FROM Categoria WHERE Nombre = @Nombre", new { Nombre = "Frutas" }).Id);

                // The predicate removes both 10 and 11, leaving only the rows below 10.
                categorias.Borrar(x => x.Id >= 10);
                Assert.False(categorias.Exists(10));
                Assert.Equal(2, categorias.GetList().Count());
            }
        }
    }
}

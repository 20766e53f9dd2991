-- Tables and procedures used by the data-access tests.
DROP TABLE IF EXISTS Producto;
DROP TABLE IF EXISTS Categoria;
CREATE TABLE Categoria (Id INT PRIMARY KEY, Nombre VARCHAR(50) NOT NULL);
CREATE TABLE Producto (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(50) NOT NULL UNIQUE,
  Precio DECIMAL(10,2) NOT NULL,
  CategoriaId INT NULL
);
INSERT INTO Categoria VALUES (1, 'Bebidas'), (2, 'Comidas');
DROP PROCEDURE IF EXISTS sp_productos_desde;
DROP PROCEDURE IF EXISTS sp_contar_categoria;
DELIMITER //
CREATE PROCEDURE sp_productos_desde(IN pPrecio DECIMAL(10,2))
BEGIN
  SELECT Nombre, Precio FROM Producto WHERE Precio >= pPrecio ORDER BY Precio;
END //
CREATE PROCEDURE sp_contar_categoria(IN pCategoria INT)
BEGIN
  SELECT COUNT(*) AS total FROM Producto WHERE CategoriaId = pCategoria;
END //
DELIMITER ;

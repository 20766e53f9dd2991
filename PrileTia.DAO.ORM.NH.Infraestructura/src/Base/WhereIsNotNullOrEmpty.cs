using System;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Base
{
    /// <summary>
    /// Holds a value that is used in a query, refusing a null or empty one.
    /// </summary>
    public class WhereIsNotNullOrEmpty<T>
    {
        public WhereIsNotNullOrEmpty(T value)
        {
            if (value == null || (value is string texto && texto.Length == 0))
                throw new ArgumentException("El valor no puede ser nulo ni vacío.", nameof(value));

            tabla = value;
        }

        public T tabla { get; }
    }
}

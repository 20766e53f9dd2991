using System;


namespace PrileTia.Utilidades.Generales.Atributos
{
    /// <summary>
    ///     Clase atributo para manejar índices.
    /// </summary>
    public class IndexAtrr : Attribute
    {
        private int? _index;

        public IndexAtrr(int index)
        {
            // The value is never null as built here, since the constructor always stores the index
            // it receives.
            _index = index;
        }

        public int? Valor
        {
            get { return _index; }
        }
    }

    /// <summary>
    ///     Clase atributo para ignorar propiedades.
    /// </summary>
    public class Ignorar : Attribute
    {
        public Ignorar()
        {
        }
    }


    /// <summary>
    ///     Clase atributo para validar propiedades.
    /// </summary>
    public class Validar : Attribute
    {
        public Validar()
        {
        }
    }

}

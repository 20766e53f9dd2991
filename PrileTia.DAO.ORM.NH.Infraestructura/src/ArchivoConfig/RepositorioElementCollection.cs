/*
 * Reads the Repositorio child elements of the section into RepositorioElement instances, keyed by
 * their Name. The tag name is matched case-insensitively, and the integer indexer lets
 * ConfiguracionSingleton walk the entries by position.
 */
using System;
using System.Configuration;

namespace PrileTia.DAO.ORM.NH.Infraestructura.ArchivoConfig
{
    /// <summary>
    ///     Colection de repositorios de datos
    /// </summary>
    [ConfigurationCollection(typeof(RepositorioElement))]
    public class RepositorioElementCollection : ConfigurationElementCollection
    {
        internal const string PropertyName = "Repositorio";

        public override ConfigurationElementCollectionType CollectionType =>
            ConfigurationElementCollectionType.BasicMapAlternate;

        protected override string ElementName => PropertyName;

        /// <summary>
        /// The comparison ignores case, so Repositorio, repositorio and REPOSITORIO are all read as
        /// entries.
        /// </summary>
        protected override bool IsElementName(string elementName)
        {
            return elementName.Equals(PropertyName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new RepositorioElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((RepositorioElement) element).Name;
        }

        /// <summary>
        /// Returns the element at position idx in file order.
        /// </summary>
        public RepositorioElement this[int idx] => (RepositorioElement) BaseGet(idx);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravorio.Common.Version
{
    public class SubVersionComponent
    {
        public string Name = string.Empty;
        public VersionComponent Component = new VersionComponent();

        public SubVersionComponent()
        {
            // empty 
        }
    }

    public class PropertyType
    {
        public string Name = string.Empty;
        public string Value = string.Empty;

        public PropertyType()
        {
            // empty        
        }
    }

    public class VersionComponent
    {
        public string Version = string.Empty;
        public string Name = string.Empty;
        public string BuildDate = string.Empty;
        public string Candidate = string.Empty;
        public string Build = string.Empty;
        public string Variant = string.Empty;
        public List<SubVersionComponent> Components = new List<SubVersionComponent>();
        public List<PropertyType> Properties = new List<PropertyType>();

        /// <summary>
        /// This method returns the sub version with the same name as 
        /// defined in the parameter or the sub component containing
        /// the sub version or it returns null if no component with
        /// this name can be found.
        /// </summary>
        /// <param name="name">The name of the sub component.</param>
        /// <returns>Returns the sub component or null if it could not be found.</returns>
        public SubVersionComponent GetSubComponent(string name)
        {
           // Equals is called on the child's Name, so a child with a null Name throws.
           SubVersionComponent component = Components.FirstOrDefault(x => x.Name.Equals(name));

            for (int i = 0; component == null && i < Components.Count; i++)
            {
                component = Components[i].Component.GetSubComponent(name);
            }

            return component;
        }

        /// <summary>
        /// This method returns the property with the name defined in
        /// name. The method will iterate over all components of this
        /// version component.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <returns>Returns either the value of the property or null
        /// if the property could not be found.</returns>
        public string GetProperty(string name)
        {
           PropertyType property = Properties.FirstOrDefault(x => x.Name.Equals(name));
           string value = property != null ? property.Value : null;

            for (int i = 0; value == null && i < Components.Count; i++)
            {
                value = Components[i].Component.GetProperty(name);
            }

            return value;
        }
    }
}

using System.Configuration;

namespace ThiefWatcher.Configuration
{
    using Configuration = System.Configuration.Configuration;

    /// <summary>
    /// Aqui se incluyen las propiedades necesarias para registrar una cámara de vigilancia
    /// </summary>
    public class CameraData : ConfigurationElement 
    {
        /// <summary>
        /// La identificación única del elemento de configuración, una cadena.
        /// </summary>
        [ConfigurationProperty("id", IsRequired = true)]
        public string ID
        {
            set { this["id"] = value; }
            get { return (string)this["id"]; }
        }

        /// <summary>
        /// El nombre de la clase que implementa el protocolo de vigilancia para la cámara 
        /// </summary>
        [ConfigurationProperty("protocolName", IsRequired = true)]
        public string Protocol
        {
            set { this["protocolName"] = value; }
            get { return (string)this["protocolName"]; }
        }

        /// <summary>
        /// El nombre de la cadena de conexión con el controlador de la cámara. Se obtiene de la referencia
        /// </summary>
        [ConfigurationProperty("connectionStringName", IsRequired = true)]        
        public string ConnectionString
        {
            set { this["connectionStringName"] = value; }
            get { return (string)this["connectionStringName"]; }
        }          
    }

    /// <summary>
    /// Una colección de elementos CameraData
    /// </summary>
    [ConfigurationCollection(typeof(CameraData))]
    public class CameraCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Agrega un elemento CameraData a la colección
        /// </summary>
        /// <param name="data"> El elemento CameraData que se desea añadir </param>
        public void Add(CameraData data)
        {
            BaseAdd(data);
        }

        /// <summary>
        /// Tipo de la colección.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMapAlternate places elements declared in parent configuration files after
                // the ones in this file when enumerating.
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        /// <summary>
        /// El nombre de un elemento
        /// </summary>
        protected override string ElementName
        {
            get
            {                
                return "cameraData";
            }
        }

        /// <summary>
        /// Determina si el atributo de nombre esta configurado para el elemento
        /// </summary>
        /// <param name="elementName"> El nombre del atributo a evaluar </param>
        /// <returns> True si el nombre de atributo esta configurado de lo contrario false. </returns>
        protected override bool IsElementName(string elementName)
        {
            // The match ignores case, so an element spelled cameradata is still read as a camera
            // entry.
            return elementName.Equals("cameraData", System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Indica si la colección es de solo lectura.
        /// </summary>
        /// <returns> true si la colección es de solo lectura de lo contrario false. </returns>
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Crea un nuevo elemento ConfigurationElement.
        /// </summary>
        /// <returns> Un nuevo elemento CameraData. </returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new CameraData();
        }

        /// <summary>
        /// Obtiene un valor que indica el elemento al que se accede por clave.
        /// </summary>
        /// <param name="element"> El elemento del que se desea una clave </param>
        /// <returns> Una clave de tipo string con el identificador unico del elemento CameraData </returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            CameraData data = (CameraData)element;
            // ID is the collection key; two cameras with the same id collide and one replaces the
            // other instead of both being kept.
            return data.ID;
        }

        /// <summary>
        /// Obtiene el tipo de configuración CameraData en un indice concreto
        /// </summary>
        /// <param name="idx"> El indice </param>
        /// <returns> Instancia de configuración CameraData en el indice indicado </returns>
        public CameraData this[int idx]
        {
            get
            {
                // Index access is by position, not by ID; positions shift after every RemoveAt.
                return (CameraData)BaseGet(idx);
            }
        }

        /// <summary>
        /// Elimina un elemento en un indice especificado.
        /// </summary>
        /// <param name="ix"> Indice del elemento a eliminar. </param>
        public void RemoveAt(int ix)
        {
            BaseRemoveAt(ix);
        }
    }

    /// <summary>
    /// Representa un conjunto de parámetros con los que se define una cámara de vigilancia
    /// </summary>
    public class CamerasSection : ConfigurationSection
    {
        /// <summary>
        /// Obtiene una colección de elementos CameraData
        /// </summary>
        [ConfigurationProperty("cameras")]
        public CameraCollection Cameras
        {
            set { this["cameras"] = value; }
            get { return (CameraCollection)this["cameras"]; }
        }

        /// <summary>
        /// Elimina un elemento en un indice especificado.
        /// </summary>
        /// <param name="ix"> Indice del elemento a eliminar. </param>
        public void RemoveAt(int ix)
        {
            Cameras.RemoveAt(ix);
        }
    }

    /// <summary>
    /// Las herramientas mas simples para trabajar con configuraciones de aplicaciones en C#
    /// </summary>
    public static class ConfigurationHelper
    {
        /// <summary>
        /// Guarda una cadena de conexion redefinida
        /// </summary>
        /// <param name="name"> El identificador de la cadena de conexion </param>
        /// <param name="cs"> Valor de la cadena </param>
        /// <param name="save"> Guarda los cambios </param>
        public static void SaveConnectionString(string name, string cs,bool save)
        {
            // Opens the executable's own configuration file, so every change here lands in the
            // application's file and not in a per-user one.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if(config != null)
            {
                ConnectionStringsSection section = config.ConnectionStrings;
                // A name not yet present is always added, even when cs is null or empty; removal
                // only happens for names that already exist.
                if (section.ConnectionStrings[name] == null)
                {                    
                    section.ConnectionStrings.Add(new ConnectionStringSettings(name, cs));
                }
                else
                {
                    //el criterio es que si la cadena es vacia deberia retirarse del archivo de configuracion
                    if(string.IsNullOrEmpty(cs))
                    {
                        // An empty value deletes the entry instead of storing a blank connection
                        // string, so reading the name afterwards yields null.
                        section.ConnectionStrings.Remove(section.ConnectionStrings[name]);
                    }
                    else
                    {
                        section.ConnectionStrings[name].ConnectionString = cs;
                    }
                }

                // With save false the change stays only in this Configuration object, which is
                // dropped when the method returns.
                if (save)
                {                    
                    // Modified mode writes only the properties that changed, leaving the rest of
                    // the file as it was.
                    config.Save(ConfigurationSaveMode.Modified);
                    // Without the refresh, ConfigurationManager keeps serving the cached
                    // connection strings read before the save.
                    ConfigurationManager.RefreshSection("connectionStrings");
                }
            }

        }

        /// <summary>
        /// Guarda una cadena de conexion redefinida en una configuracion cargada
        /// </summary>
        /// <param name="name"> El nombre de la cadena de conexion </param>
        /// <param name="cs"> El valor de la cadena de conexion </param>
        /// <param name="con"> La configuracion en donde se guarda la cadena </param>
        public static void SaveConnectionString(string name, string cs, Configuration con)
        {
            // Same add, update or remove rules as the other overload, but nothing is written; the
            // caller must save con.
            ConnectionStringsSection section = con.ConnectionStrings;
            if (section.ConnectionStrings[name] == null)
            {
                section.ConnectionStrings.Add(new ConnectionStringSettings(name, cs));
            }
            else
            {
                //el criterio es que si la cadena es vacia deberia retirarse del archivo de configuracion
                if (string.IsNullOrEmpty(cs))
                {
                    section.ConnectionStrings.Remove(section.ConnectionStrings[name]);
                }
                else
                {
                    section.ConnectionStrings[name].ConnectionString = cs;
                }
            }
        }

        /// <summary>
        /// Guarda un parametro en una seccion de configuracion
        /// </summary>
        /// <param name="sec"> La seccion de configuración </param>
        /// <param name="param"> El nombre del parametro </param>
        /// <param name="value"> El valor del parametro </param>
        public static void SaveParameter(AppSettingsSection sec, string param, string value)
        {
            // An empty value clears an existing setting to null instead of removing it, so the key
            // stays in the section.
            if(string.IsNullOrEmpty(value))
            {
                //si la cadena es vacia se anula el valor del parametro existente
                if (sec.Settings[param] != null) sec.Settings[param].Value = null;
            }
            else
            {
                // A missing key with an empty value is never created, so clearing an absent
                // parameter does nothing.
                if (sec.Settings[param] == null) 
                    sec.Settings.Add(param, value);
                else
                    sec.Settings[param].Value = value;
            }
        }

        /// <summary>
        /// Retorna el nombre del protocolo que implementa el controlador que se solicita
        /// </summary>
        /// <param name="type"> El tipo de controlador que se requiere</param>
        /// <returns> El nombre del protocolo o vacio si no se encuentra </returns>
        public static string GetProtocol(System.Type type)
        {
            // The section name comes from resources, so it must match the section declared in the
            // configuration file; a mismatch gives null and the loop below throws.
            ProtocolsSection sec = (ProtocolsSection)ConfigurationManager.GetSection(ThiefWatcher.Properties.Resources.STR_PROTOCOLSECTION);
            foreach(ProtocolData dat in sec.Protocols)
            {
                // An unresolvable type string gives null and is skipped, so a misspelled protocol
                // type is never matched.
                System.Type protocolType = System.Type.GetType(dat.ProtocolType);
                if(protocolType != null && protocolType.Equals(type))
                {
                    // The first match wins; if several protocols share one type, the earlier
                    // entry's name is returned.
                    return dat.Name;
                }
            }
            // An empty string, not null, means no protocol implements the requested type.
            return "";
        }

    }

    /// <summary>
    /// Aqui se incluyen las propiedades necesarias para registrar un protocolo en formato CAM
    /// </summary>
    public class ProtocolData : ConfigurationElement
    {
        /// <summary>
        /// La identificación única del elemento de configuración, una cadena.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            set { this["name"] = value; }
            get { return (string)this["name"]; }
        }

        /// <summary>
        /// La clase que controla el proceso
        /// </summary>
        [ConfigurationProperty("class", IsRequired = true)]
        public string Class
        {
            set { this["class"] = value; }
            get { return (string)this["class"]; }
        }

        /// <summary>
        /// El tipo que instancia la referencia de la clase controladora
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true)]
        public string ProtocolType
        {
            set { this["type"] = value; }
            get { return (string)this["type"]; }
        }

    }

    /// <summary>
    /// Una colección de elementos ProtocolData
    /// </summary>
    [ConfigurationCollection(typeof(ProtocolData))]
    public class ProtocolCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Agrega un elemento ProtocolData a la colección
        /// </summary>
        /// <param name="data"> El elemento ProtocolData que se desea añadir </param>
        public void Add(ProtocolData data)
        {
            BaseAdd(data);
        }

        /// <summary>
        /// Tipo de la colección.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // Same collection layout as the camera collection, with inherited elements
                // enumerated after local ones.
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        /// <summary>
        /// El nombre de un elemento
        /// </summary>
        protected override string ElementName
        {
            get
            {
                return "protocolData";
            }
        }

        /// <summary>
        /// Determina si el atributo de nombre esta configurado para el elemento
        /// </summary>
        /// <param name="elementName"> El nombre del atributo a evaluar </param>
        /// <returns> True si el nombre de atributo esta configurado de lo contrario false. </returns>
        protected override bool IsElementName(string elementName)
        {
            return elementName.Equals("protocolData", System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Indica si la colección es de solo lectura.
        /// </summary>
        /// <returns> true si la coleccion es de solo lectura de lo contrario false. </returns>
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Crea un nuevo elemento ConfigurationElement.
        /// </summary>
        /// <returns> Un nuevo elemento ProtocolData. </returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ProtocolData();
        }

        /// <summary>
        /// Obtiene un valor que indica el elemento al que se accede por clave.
        /// </summary>
        /// <param name="element"> El elemento del que se desea una clave </param>
        /// <returns> Una clave de tipo string con el identificador unico del elemento ProtocolData </returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            ProtocolData data = (ProtocolData)element;
            // Name is the key, so protocol names must be unique within the collection.
            return data.Name;
        }

        /// <summary>
        /// Obtiene el tipo de configuracion ProtocolData en un index concreto
        /// </summary>
        /// <param name="idx"> El indice </param>
        /// <returns> Instancia de configuracion ProtocolData en el indice indicado </returns>
        public ProtocolData this[int idx]
        {
            get
            {
                return (ProtocolData)BaseGet(idx);
            }
        }

        /// <summary>
        /// Elimina un elemento en un índice especificado.
        /// </summary>
        /// <param name="ix"> Indice del elemento a eliminar. </param>
        public void RemoveAt(int ix)
        {
            BaseRemoveAt(ix);
        }

        //recorre la coleccion seleccionando los que cumplan la clase asignada
        /// <summary>
        /// Recupera una colección de elementos aplicando un criterio de búsqueda
        /// </summary>
        /// <param name="cls"> Criterio de busqueda en la propiedad Class </param>
        /// <returns> Una coleccion de valores que cumplen el criterio </returns>
        public System.Collections.Generic.IEnumerable<ProtocolData> GetProtocols(string cls)
        {
            foreach(ProtocolData pd in this)
            {
                //si la coleccion coincide devuelve el objeto configurado
                if(string.Compare(pd.Class,cls,true)==0)
                {
                    // Results are produced lazily; removing items from the collection while
                    // iterating this sequence changes what it yields.
                    yield return pd;
                }
            }
        }

        //dada una clave devuelve la referencia ProtocolData asociada
        /// <summary>
        /// Obtiene una referencia a protocolo: recorre la coleccion seleccionando los que cumplan la clave
        /// </summary>
        /// <param name="name"> La clave </param>
        /// <returns> Una referencia a un único protocolo o NULL si no coincide con ninguna </returns>
        public ProtocolData GetByName(string name)
        {
            foreach(ProtocolData pd in this)
            {
                // The first name matching without regard to case is returned, even though the
                // collection key itself is the exact Name.
                if (string.Compare(pd.Name, name, true) == 0)
                    return pd;
            }
            // Null signals no match, so callers must check before using the result.
            return null;
        }

    }

    //nuestra clase de coleccion se declara a traves de una seccion
    /// <summary>
    /// Un conjunto de parámetros que definen los componentes que implementan protocolos de vigilancia 
    /// </summary>
    public class ProtocolsSection : ConfigurationSection
    {
        /// <summary>
        /// Obtiene una coleccion de elementos ProtocolData
        /// </summary>
        [ConfigurationProperty("protocols")]
        public ProtocolCollection Protocols
        {
            set { this["protocols"] = value; }
            get { return (ProtocolCollection)this["protocols"]; }
        }

        /// <summary>
        /// Elimina un elemento en un indice especificado.
        /// </summary>
        /// <param name="ix"> Indice del elemento a eliminar. </param>
        public void RemoveAt(int ix)
        {
            Protocols.RemoveAt(ix);
        }
    }
}

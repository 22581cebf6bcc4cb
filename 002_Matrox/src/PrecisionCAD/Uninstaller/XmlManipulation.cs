/*
 * Records, in an XML file, the files and registry keys and values an install created, then reads
 * them back to delete the files and to remove or restore the registry data. Opening with create
 * set writes an ACAD root holding driver and uninstaller sections when the file is missing, then
 * prepends a fresh installation node with files and registry children under driver. The Add
 * methods append to the first such node and save the file after each change. The uninstaller
 * section is filled only while the file is new, which mUninstallSectionExist tracks.
 * UninstallFiles and UninstallRegistry walk every matching section with an XmlNodeReader and hand
 * registry work to UninstallRegistryEntry and UninstallRegistryValue.
 */
using System;
using System.Xml;
using System.IO;
using Microsoft.Win32;

namespace Matrox.PrecisionCAD.Uninstaller
{
    /// <summary>
    /// Keeps one loaded XmlDocument for its whole lifetime and saves it after every Add call, so
    /// the file on disk follows each recorded step.
    /// </summary>
    class XmlManipulation
    {                
        /// <summary>
        /// True when CreateUninstallerXml found the file already on disk, and then uninstaller
        /// items are not recorded again. It stays false when the constructor loads with create
        /// false.
        /// </summary>
        private bool mUninstallSectionExist;

        private string mXmlFilename;
        
        private XmlDocument mXmlDocument;

        /// <summary>
        /// Used only while CreateUninstallerXml writes a new file, and closed there.
        /// </summary>
        private XmlTextWriter mXmlTextWriter;

        /// <summary>
        /// With create set, the file is made if missing and then extended. Otherwise it must
        /// already exist, since Load throws on a missing or malformed file.
        /// </summary>
        public XmlManipulation(string xmlFilename, bool create)
        {
            mXmlFilename = xmlFilename;
            
            if(create)
            {
                CreateUninstallerXml();
            }
            else
            {
                mXmlDocument = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched during Load.
                mXmlDocument.XmlResolver = null;
                mXmlDocument.Load(mXmlFilename);
            }                                        
        }

        public void CreateUninstallerXml()
        {
            if(!File.Exists(mXmlFilename))
            {
                // A null encoding makes XmlTextWriter write the file as UTF-8.
                mXmlTextWriter = new XmlTextWriter(mXmlFilename,null);
                mXmlTextWriter.Formatting = Formatting.Indented;
                mXmlTextWriter.WriteStartDocument(false);
                mXmlTextWriter.WriteComment("This file represents the files and registry entries to uninstall (PrecisionCAD driver setup)");
                mXmlTextWriter.WriteStartElement("ACAD");
                mXmlTextWriter.WriteStartElement("driver");
                mXmlTextWriter.WriteEndElement();
                mXmlTextWriter.WriteStartElement("uninstaller");
                mXmlTextWriter.WriteEndElement();
                mXmlTextWriter.WriteEndElement();
                mXmlTextWriter.Flush();
                mXmlTextWriter.Close();
                // A new file has empty sections, so AddUninstallerSkeleton adds their files and
                // registry children and the Add methods may record uninstaller items.
                mUninstallSectionExist = false;
            }
            else
            {
                mUninstallSectionExist = true;
            }
            // The file is loaded from disk in both cases, so the document in memory matches what
            // was just written or what already existed.
            mXmlDocument = new XmlDocument();
            mXmlDocument.XmlResolver = null;
            mXmlDocument.Load(mXmlFilename);
            
            // Driver gets a new installation node on every call, even for an existing file, while
            // the uninstaller skeleton is added only once.
            AddDriverSkeleton();
            AddUninstallerSkeleton();
        }

        private void AddDriverSkeleton()
        {
            XmlNode rootNode         = mXmlDocument.SelectSingleNode("/ACAD/driver");

            //Installation node
            XmlElement installNode   = mXmlDocument.CreateElement("installation");

            /* files element*/
            XmlElement fileNode      = mXmlDocument.CreateElement("files");
            installNode.AppendChild(fileNode);

            /*reg section element*/
            XmlElement registryNode  = mXmlDocument.CreateElement("registry");
            installNode.AppendChild(registryNode);

            // Prepending puts the newest installation first, and SelectSingleNode returns the
            // first match in document order, so the Add methods write into it. After two installs
            // on the same file, driver holds two installation nodes, newest first, and the
            // uninstall methods process both.
            rootNode.PrependChild(installNode);

            mXmlDocument.Save(mXmlFilename);
        }

        private void AddUninstallerSkeleton()
        {
            if(!mUninstallSectionExist)
            {
                XmlNode rootNode         = mXmlDocument.SelectSingleNode("/ACAD/uninstaller");

                //files section element*/
                XmlElement fileNode      = mXmlDocument.CreateElement("files");
                rootNode.AppendChild(fileNode);

                /*registry section element*/
                XmlElement registryNode  = mXmlDocument.CreateElement("registry");
                rootNode.AppendChild(registryNode);

                mXmlDocument.Save(mXmlFilename);
            }
        }

        /// <summary>
        /// Adds a file element whose name attribute holds the path. Driver items are always
        /// recorded, but Uninstaller items only while mUninstallSectionExist is false. The default
        /// label makes any value outside the enum act as Driver.
        /// </summary>
        public void AddFileToUninstall(string file, Constants.UninstallType type)
        {
            XmlNode FilesNode;

            switch(type)
            {
                default:
                case Constants.UninstallType.Driver:
                    FilesNode = mXmlDocument.SelectSingleNode("/ACAD/driver/installation/files");
                break;

                case Constants.UninstallType.Uninstaller:
                    FilesNode = mXmlDocument.SelectSingleNode("/ACAD/uninstaller/files");
                break;
            }

            // For example, calling with Uninstaller on a file that already existed writes and
            // saves nothing.
            if(type == Constants.UninstallType.Driver || !mUninstallSectionExist)
            {
                XmlElement fileElement = mXmlDocument.CreateElement("file");
                fileElement.SetAttribute("name", file);                        
                FilesNode.AppendChild(fileElement);

                mXmlDocument.Save(mXmlFilename);
            }            
        }

        /// <summary>
        /// Appends an entry element whose root, name and delete attributes UninstallRegistry reads
        /// later; delete is stored as True or False by bool.ToString. Values for this key must be
        /// added after it, since AddRegistryValueToUninstall attaches them to the last entry.
        /// </summary>
        public void AddRegistryEntryToUninstall(KeyAttributes keyAttributes, Constants.UninstallType type)
        {
            XmlNode RegistryNode;
            
            switch(type)
            {
                default:
                case Constants.UninstallType.Driver:
                    
                    RegistryNode = mXmlDocument.SelectSingleNode("/ACAD/driver/installation/registry");                    
                break;

                case Constants.UninstallType.Uninstaller:
                    
                    RegistryNode = mXmlDocument.SelectSingleNode("/ACAD/uninstaller/registry");
                break;
            }

            if(type == Constants.UninstallType.Driver || !mUninstallSectionExist)
            {
                XmlElement RegistryElement = mXmlDocument.CreateElement("entry");
                RegistryElement.SetAttribute("root",keyAttributes.root);
                RegistryElement.SetAttribute("name", keyAttributes.name);
                RegistryElement.SetAttribute("delete", keyAttributes.delete.ToString());
                RegistryNode.AppendChild(RegistryElement);

                mXmlDocument.Save(mXmlFilename);
            }            
        }

        /// <summary>
        /// Writes a value element with a name attribute and type, action and originalValue
        /// children, in the order UninstallRegistry reads them back with ReadElementString.
        /// </summary>
        public void AddRegistryValueToUninstall(KeyValue keyValue, Constants.UninstallType type)
        {
            XmlNode RegistryNode;
            switch(type)
            {
                default:
                case Constants.UninstallType.Driver:
                    RegistryNode = mXmlDocument.SelectSingleNode("/ACAD/driver/installation/registry");                    
                break;

                case Constants.UninstallType.Uninstaller:
                
                    RegistryNode = mXmlDocument.SelectSingleNode("/ACAD/uninstaller/registry");
                break;
            }
            

            if(type == Constants.UninstallType.Driver || !mUninstallSectionExist)
            {
                XmlElement valueElement = mXmlDocument.CreateElement("value");
                valueElement.SetAttribute("name", keyValue.name);

                XmlElement childElement = mXmlDocument.CreateElement("type");
                XmlText childTextNode   = mXmlDocument.CreateTextNode(keyValue.type);
                childElement.AppendChild(childTextNode);
                valueElement.AppendChild(childElement);

                childElement = mXmlDocument.CreateElement("action");
                // The enum name is stored and mapped back by GetActionFromString.
                childTextNode   = mXmlDocument.CreateTextNode(keyValue.action.ToString());
                childElement.AppendChild(childTextNode);
                valueElement.AppendChild(childElement);

                childElement = mXmlDocument.CreateElement("originalValue");
                childTextNode   = mXmlDocument.CreateTextNode(keyValue.originalValue);
                childElement.AppendChild(childTextNode);
                valueElement.AppendChild(childElement);

                // Values go under the last child of the registry section, which is the entry
                // added last. An entry must be added before any value, or LastChild is null.
                RegistryNode.LastChild.AppendChild(valueElement);

                mXmlDocument.Save(mXmlFilename);
            }
        }

        /// <summary>
        /// Deletes every file listed in each matching files section. For Driver that means every
        /// installation node, not just the newest.
        /// </summary>
        public void UninstallFiles(Constants.UninstallType type)
        {
            XmlNodeReader reader;
            XmlNodeList filesList;

            switch(type)
            {
                default:
                case Constants.UninstallType.Driver:

                    filesList = mXmlDocument.SelectNodes("/ACAD/driver/installation/files");
                break;

                case Constants.UninstallType.Uninstaller:

                    filesList = mXmlDocument.SelectNodes("/ACAD/uninstaller/files");
                break;

            }

            
            foreach(XmlNode section in filesList)
            {
                bool exit = false;

                reader = new XmlNodeReader(section);

                // Read walks the section's nodes in order. File elements are empty and produce no
                // end tag, so the first EndElement seen is the closing files tag, which ends the
                // section.
                while(reader.Read() && !exit)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Each attribute value is taken as a path. The files element has no
                            // attributes, so only file elements lead to deletes, and File.Delete
                            // does not throw when the path does not exist.
                            while(reader.MoveToNextAttribute() && !exit)
                            {
                                try
                                {
                                    File.Delete(reader.Value);
                                }
                                catch(UnauthorizedAccessException)
                                {
                                    /*File is locked, mark it for reboot deletion*/
                                    Win32.MoveFileEx(reader.Value, null, Win32.MOVEFILE_DELAY_UNTIL_REBOOT);
                                    // Flags that a restart is needed to finish removing the locked
                                    // file.
                                    EntryPoint.Reboot = true;
                                }
                                catch(IOException)
                                {
                                    /*File is in use, mark it for reboot deletion*/
                                    Win32.MoveFileEx(reader.Value, null, Win32.MOVEFILE_DELAY_UNTIL_REBOOT);
                                    EntryPoint.Reboot = true;
                                }
                                exit = false;
                            }
                        break;

                        case XmlNodeType.EndElement:
                            exit = true;
                        break;
                    }
                }
            }            
        }

        
        /// <summary>
        /// Replays the registry records. A value is applied as soon as its children are read, and
        /// an entry's key is handled when its end tag is reached, after all of its values.
        /// keyAttributes and keyInfo are reused across records, so each value goes to the root and
        /// path of the entry read most recently.
        /// </summary>
        public void UninstallRegistry(Constants.UninstallType type)
        {            
            bool exit = false;
            XmlNodeReader reader;
            XmlNodeList registryList;
            KeyAttributes keyAttributes = new KeyAttributes();
            KeyValue keyInfo = new KeyValue();

            switch(type)
            {
                default:
                case Constants.UninstallType.Driver:

                    registryList = mXmlDocument.SelectNodes("/ACAD/driver/installation/registry");
                break;

                case Constants.UninstallType.Uninstaller:

                    registryList = mXmlDocument.SelectNodes("/ACAD/uninstaller/registry");
                break;

            }

            
            foreach(XmlNode section in registryList)
            {
                exit = false;
                reader = new XmlNodeReader(section);
                
                while (reader.Read() && !exit)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // The registry element that opens the section carries no data and is
                            // skipped.
                            if(reader.Name != "registry")
                            {                                
                                if(reader.Name == "entry")
                                {
                                    while(reader.MoveToNextAttribute())
                                    {
                                        if(reader.Name == "root")
                                        {
                                            keyAttributes.root = reader.Value;
                                        }
                                        else if(reader.Name == "name")
                                        {
                                            keyAttributes.name = reader.Value;
                                        }
                                        else if(reader.Name == "delete")
                                        {
                                            keyAttributes.delete = Convert.ToBoolean(reader.Value);
                                        }
                                    }

                                    // An entry without values is an empty element and has no end
                                    // tag, so it is applied here.
                                    reader.MoveToElement();
                                    // A key with no values is therefore handled right after its
                                    // attributes are read.
                                    if(reader.IsEmptyElement)
                                    {
                                        UninstallRegistryEntry(keyAttributes);
                                    }
                                }
                                else if(reader.Name == "value")
                                {
                                    // Value elements carry only a name attribute, which names the
                                    // registry value to change.
                                    while(reader.MoveToNextAttribute())
                                    {
                                        keyInfo.name = reader.Value;
                                    }
                                }
                                else
                                {
                                    // Any other element is the type child of a value. Each
                                    // ReadElementString checks the name, reads the text and moves
                                    // on, so the children must come as type, action,
                                    // originalValue, and any other order throws XmlException. The
                                    // last read leaves the reader on the value's end tag, which
                                    // the next Read skips, so only entry end tags reach the
                                    // EndElement case.
                                    keyInfo.type            = reader.ReadElementString("type");
                                    keyInfo.action          = GetActionFromString(reader.ReadElementString("action"));
                                    keyInfo.originalValue   = reader.ReadElementString("originalValue");

                                    UninstallRegistryValue(keyAttributes.root, keyAttributes.name, keyInfo);
                                }
                            }                        
                            exit = false;
                        break;

                        case XmlNodeType.EndElement:
                            // The closing registry tag ends the section. Any other end tag here
                            // belongs to an entry, whose key UninstallRegistryEntry then handles.
                            if(reader.Name == "registry")
                            {
                                exit = true;
                            }
                            else
                            {
                                UninstallRegistryEntry(keyAttributes);
                            }
                        break;
                    }
                }
            }
        }

        private void UninstallRegistryEntry(KeyAttributes attributes)
        {                                  
            // An unknown root name gives null, and then the entry is ignored.
            RegistryKey keyRoot = GetRegistryRootFromString(attributes.root);
            
            // When delete is false the key is kept and only its listed values are changed.
            // A missing key is skipped; DeleteSubKey throws when the key still has subkeys.
            if(keyRoot != null && attributes.delete == true)
            {
                keyRoot.DeleteSubKey(attributes.name, false);
            }

            if(keyRoot != null)
            {
                keyRoot.Flush();
                keyRoot.Close();
            }
        }

        /// <summary>
        /// Opens the entry's key for writing, then either deletes the value or writes back the
        /// recorded original. A missing key or an unknown root leaves the registry unchanged.
        /// </summary>
        private void UninstallRegistryValue(string entryRoot, string entryPath, KeyValue keyInfo)
        {
            RegistryKey keyRoot = GetRegistryRootFromString(entryRoot);

            if(keyRoot != null)
            {
                RegistryKey key = keyRoot.OpenSubKey(entryPath,true);
                
                

                if(key != null)
                {
                    switch(keyInfo.action)
                    {
                        default:
                        case Constants.UninstallAction.Delete:
                            // A value that no longer exists is skipped.
                            key.DeleteValue(keyInfo.name, false);
                        break;
                                
                        case Constants.UninstallAction.Restore:
                            // An unknown type string gives null, and the value is then left as it
                            // is. SetValue picks the registry kind from the object: a string as
                            // REG_SZ, an int as REG_DWORD and a byte array as REG_BINARY.
                            object val = GetValueTypeFromValueString(keyInfo.type, keyInfo.originalValue);
                            if(val != null)
                            {
                                key.SetValue(keyInfo.name, val);
                            }
                        break;
                    }                   
                    key.Flush();
                    key.Close();
                }
                keyRoot.Flush();
                keyRoot.Close();
            }                                    
        }

        /// <summary>
        /// Compares the stored text with each root's Name, such as HKEY_LOCAL_MACHINE, exactly and
        /// case-sensitively. Any other string gives null, which the callers treat as nothing to do.
        /// </summary>
        private RegistryKey GetRegistryRootFromString(string entryRoot)
        {
            if(entryRoot == Registry.ClassesRoot.Name)
            {
                return Registry.ClassesRoot;
            }
            else if(entryRoot == Registry.CurrentConfig.Name)
            {
                return Registry.CurrentConfig;
            }
            else if(entryRoot == Registry.CurrentUser.Name)
            {
                return Registry.CurrentUser;
            }
            else if(entryRoot == Registry.DynData.Name)
            {
                return Registry.DynData;
            }
            else if(entryRoot == Registry.LocalMachine.Name)
            {
                return Registry.LocalMachine;
            }
            else if(entryRoot == Registry.PerformanceData.Name)
            {
                return Registry.PerformanceData;
            }
            else if(entryRoot == Registry.Users.Name)
            {
                return Registry.Users;
            }

            return null;
        }

        /// <summary>
        /// Maps the enum names written by AddRegistryValueToUninstall back to values. The
        /// comparison is case-sensitive and unrecognized text falls back to Delete, so "restore" in
        /// lower case gives Delete.
        /// </summary>
        private Constants.UninstallAction GetActionFromString(string action)
        {
            if(action == Constants.UninstallAction.Delete.ToString())
            {
                return Constants.UninstallAction.Delete;
            }
            else if(action == Constants.UninstallAction.Restore.ToString())
            {
                return Constants.UninstallAction.Restore;
            }
            
            return Constants.UninstallAction.Delete;
        }

        /// <summary>
        /// Type names are compared case-insensitively, so DWORD and dword both match, but a null
        /// type throws on ToLower. A dword such as "42" becomes the int 42, and text outside the
        /// Int32 range throws OverflowException.
        /// </summary>
        private object GetValueTypeFromValueString(string type, string val)
        {
            if(type.ToLower() == "string")
            {                          
                return val;
            }
            else if(type.ToLower() == "dword")
            {
                return Convert.ToInt32(val,10);
            }
            else if(type.ToLower() == "binary")
            {
                // Only one byte is restored, as a binary value: "255" gives { 255 }, while "256"
                // throws OverflowException.
                return new byte[] { Convert.ToByte(val) };
            }

            return null;
        }

        /// <summary>
        /// One registry key record. root must be a root key name that GetRegistryRootFromString can
        /// match, and delete decides whether UninstallRegistryEntry removes the key.
        /// </summary>
        public struct KeyAttributes
        {
            public string root;
            public string name;
            public bool delete;
        }

        /// <summary>
        /// One registry value record. type is string, dword or binary, and originalValue is the
        /// text written back when action is Restore.
        /// </summary>
        public struct KeyValue
        {
            public string name;
            public string type;
            public Constants.UninstallAction action;
            public string originalValue;
        }
    }
}

/*
 * Save writes the object's assembly-qualified type name on the first line and the
 * DataContractSerializer XML after it. Load reads that line back to pick the type to deserialize,
 * so both methods depend on this layout.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

namespace Code.solnonia.Code.Cache.Users
{
    /// <summary>
    /// Saves an object to a file under the persistent data folder and loads it back; the users'
    /// file is "/avatar.gd". Load returns null when the file does not exist.
    /// </summary>
    public static class SaveLoad
    {
        private const string USERS_FILE = "/avatar.gd";

        public static void Save(object data, string fileName)
        {
            using (var stream = File.Create(Application.persistentDataPath + fileName))
            {
                // The writer is flushed before the serializer writes to the same stream, so the
                // type line lands first. The writer is not disposed, which leaves the stream open
                // for the serializer.
                var writer = new StreamWriter(stream);
                writer.WriteLine(data.GetType().AssemblyQualifiedName);
                writer.Flush();
                new DataContractSerializer(data.GetType()).WriteObject(stream, data);
            }
        }

        public static void Save(object data)
        {
            Save(data, USERS_FILE);
        }

        public static object Load(string fileName)
        {
            // The file name is appended as is, so it carries its own leading "/", as USERS_FILE
            // does.
            var path = Application.persistentDataPath + fileName;
            if (!File.Exists(path))
            {
                return null;
            }

            // Only the first newline splits, keeping the XML whole. Trim drops the '\r' that
            // WriteLine adds on Windows.
            var lines = File.ReadAllText(path).Split(new[] { '\n' }, 2);
            var type = Type.GetType(lines[0].Trim());
            using (var reader = new StringReader(lines[1]))
            using (var xml = System.Xml.XmlReader.Create(reader))
            {
                return new DataContractSerializer(type).ReadObject(xml);
            }
        }

        public static object LoadUsers()
        {
            return Load(USERS_FILE);
        }

        public static void Delete(string fileName)
        {
            File.Delete(Application.persistentDataPath + fileName);
        }

        public static void DeleteUsers()
        {
            Delete(USERS_FILE);
        }
    }
}

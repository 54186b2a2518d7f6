using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace AutoScale.CommonTemp
{
    /// <summary>Keeps an object in a file (the parameter panels' Setting.paramdb) and reads it back.</summary>
    public class EntityHelper
    {
        /// <summary>Writes <paramref name="entity"/> to dir\fileName, making the folder when needed.</summary>
        public void SaveEntity(object entity, string dir, string fileName)
        {
            Directory.CreateDirectory(dir);
            using (FileStream stream = File.Create(Path.Combine(dir, fileName)))
            {
                new BinaryFormatter().Serialize(stream, entity);
            }
        }

        /// <summary>The object kept in the file, or null when there is none.</summary>
        public object GetEntity(string filePath)
        {
            if (!File.Exists(filePath)) return null;
            using (FileStream stream = File.OpenRead(filePath))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}

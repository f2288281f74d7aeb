using System.Text.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// Base of the data classes that carry the player's progress. The shipped data (key and the
    /// serialized fields) comes from DataBuilder; the record is kept apart from it, in PlayerPrefs
    /// under the object's key, so it survives between runs.
    /// </summary>
    public abstract class Savable<TRecord> where TRecord : new()
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public string key;
        public TRecord record = new TRecord();

        public void SaveContext()
        {
            PlayerPrefs.SetString(key, JsonSerializer.Serialize(record, options));
            PlayerPrefs.Save();
        }

        /// <summary>Brings back the record saved under key; without one the record keeps its defaults.</summary>
        public void LoadContext()
        {
            if (key != null && PlayerPrefs.HasKey(key))
            {
                record = JsonSerializer.Deserialize<TRecord>(PlayerPrefs.GetString(key, null), options);
            }
        }
    }
}

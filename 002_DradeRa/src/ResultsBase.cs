/*
 * Reflection-based dictionary storage for result classes. It keeps int and float fields under
 * their own field names and uses negative values to mean "not recorded".
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

public class ResultsBase : IFSSerializable
{
    public virtual void Serialize(Dictionary<string, object> fs)
    {
        // Public and non-public instance fields whose current value is int or float are included.
        // Negative values are skipped, so a -1 default never reaches the dictionary.
        GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .Where(x => x.GetValue(this) is int || x.GetValue(this) is float)
            .ForEach(x =>
            {
                var currentValue = x.GetValue(this);

                if (currentValue is float and >= 0f || currentValue is int and >= 0)
                    fs.Add(x.Name, x.GetValue(this));
            });
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        // Only public fields are read back, and only when the key exists, so absent keys keep the
        // defaults. The field's current value decides whether the stored value is read as float or
        // int.
        GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.GetValue(this) is int || x.GetValue(this) is float)
            .ForEach(x =>
            {
                var currentValue = x.GetValue(this);
                if (!FSConverter.ExistsInDatabase(x.Name, fs))
                    return;

                if (currentValue is float)
                    x.SetValue(this, FSConverter.ToFloat(x.Name, fs, 0f, true));
                else
                    x.SetValue(this, FSConverter.ToInt(x.Name, fs, 0, true));
            });
    }
}

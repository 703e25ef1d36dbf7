/*
 * Writes itself into, and reads itself back from, a dictionary of objects keyed by string.
 */
using System.Collections.Generic;

public interface IFSSerializable {
    void Serialize(Dictionary<string, object> fs);
    void Deserialize(Dictionary<string, object> fs);
}

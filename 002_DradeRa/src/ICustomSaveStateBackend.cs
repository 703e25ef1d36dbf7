/*
 * Asynchronous store for CustomSaveState records: it lists them by training key and gets, saves or
 * deletes one by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public interface ICustomSaveStateBackend {
  Task<List<CustomSaveState>> GetAll(string trainingKey);
  Task<CustomSaveState> Get(string id);
  Task Save(CustomSaveState state);
  Task Delete(string id);
}

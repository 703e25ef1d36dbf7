/*
 * Copies each document of one collection into another under the same ids, starting all writes at
 * once and awaiting them together; an empty source only logs a warning. Only each document's
 * fields are copied, and existing target documents with a matching id are overwritten while the
 * others stay.
 */
using Firebase.Firestore;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;

public static class FirestoreUtils
{
    public static async Task CopyCollectionAsync(string sourcePath, string targetPath)
    {
        FirebaseFirestore db = FirebaseFirestore.DefaultInstance;
        CollectionReference sourceCollection = db.Collection(sourcePath);
        CollectionReference targetCollection = db.Collection(targetPath);

        QuerySnapshot snapshot = await sourceCollection.GetSnapshotAsync();

        if (snapshot.Count == 0)
        {
            Debug.LogWarning(">>>There are no documents in source path: " + sourcePath);
            return;
        }

        List<Task> copyTasks = new List<Task>();

        foreach (DocumentSnapshot document in snapshot.Documents)
        {
            // Obtenemos los datos del documento
            Dictionary<string, object> data = document.ToDictionary();

            // Copiamos el documento en la nueva colección con el mismo ID
            Task copyTask = targetCollection.Document(document.Id).SetAsync(data);
            // Writes run concurrently; if any fails, WhenAll rethrows after all of them have
            // finished.
            copyTasks.Add(copyTask);

            Debug.Log(">>>Adding document to copies: " + document.Id);
        }

        // Esperamos a que todas las copias finalicen
        await Task.WhenAll(copyTasks);

        Debug.Log(">>>✅ Copy completed: " + sourcePath + " → " + targetPath);
    }
}

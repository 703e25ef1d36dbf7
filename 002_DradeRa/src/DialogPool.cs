using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds all localized lines that share one pool key.
/// </summary>
public class DialogPool
    {
        //Key of the pool
        public readonly string key = "";
        
        //List of string of the dialog lines
        readonly List<string> _dialogLines = new List<string>();
        
        //Constructor
        public DialogPool(string key)
        {
            this.key = key;
        }
        
        //Add a dialog to the pool
        public void AddDialog(string dialog)
        {
            _dialogLines.Add(dialog);
        }
        
        //Return a random localizedString from the pool
        public string GetRandomLocalizedText()
        {
            // An empty pool throws here, but pools are only created with a line added.
            int randomIndex = UnityEngine.Random.Range(0, _dialogLines.Count);
            return _dialogLines[randomIndex];
        }
    }

    /// <summary>
    /// Groups localized entries whose keys contain ~POOL_KEY~ so a random line from a pool can be
    /// picked.
    /// </summary>
    public static class DialogPoolsManager
    {
        private const string DIALOG_POOL_SPECIAL_CHARACTER = "~";
        
        //List of all the pools for the selected language
        private static readonly List<DialogPool> dialogsPool = new List<DialogPool>();
        
        //Loads the dialog pools and sotres them into a list, and add them to a dictionary
        public static void LoadDialogPools(Dictionary<string, string> localizedData)
        {
            // Reloading, for example after a language change, drops pools from the previous data.
            dialogsPool.Clear();
            
            foreach (string localizedKey in localizedData.Keys)
            {
                int firstIndexOfSpecialCharacter = localizedKey.IndexOf(DIALOG_POOL_SPECIAL_CHARACTER, StringComparison.Ordinal);
                int lastIndexOfSpecialCharacter = localizedKey.LastIndexOf(DIALOG_POOL_SPECIAL_CHARACTER, StringComparison.Ordinal);
                
                // Keys need at least two tildes; with more than two, the pool key is everything
                // between the first and the last.
                if (firstIndexOfSpecialCharacter == -1 ||
                    lastIndexOfSpecialCharacter == -1 ||
                    firstIndexOfSpecialCharacter == lastIndexOfSpecialCharacter)
                {
                    continue; //Dosent have the special key
                }
                
                //The full key: TEXT.DUDES~POOL_KEY~EXTENSION_KEY
                //The extension key to differentiate dialogs in the same pool: ClosedDoorObservableEntity.TRAVEL_TRAINING_SCAPE_ROOM_TO_CARNIVAL
                
                //Retrieves the string between ~POOL_KEY~
                string poolKey = localizedKey.Substring(firstIndexOfSpecialCharacter + DIALOG_POOL_SPECIAL_CHARACTER.Length,
                    lastIndexOfSpecialCharacter - firstIndexOfSpecialCharacter - DIALOG_POOL_SPECIAL_CHARACTER.Length);

                string localizedValue = localizedData[localizedKey];
                
                AddDialogToPool(poolKey, localizedValue);
            }
        }

        private static void AddDialogToPool(string poolKey, string localizedValue)
        {
            DialogPool dialogPool = GetPool(poolKey);
            
            if (dialogPool == null)
            {
                dialogPool = new DialogPool(poolKey);
                dialogsPool.Add(dialogPool);
                Debug.Log(">>>DialogPoolsManager: Creating new pool with key: " + poolKey);
            }

            dialogPool.AddDialog(localizedValue);
        }
        
        private static DialogPool GetPool(string poolKey)
        {
            //Check if the poolKey exsists
            return dialogsPool.Find(dialogPool => dialogPool.key == poolKey);
        }
        
        //Gets the localized text
        public static bool TryGetLocalizedTextFromPool(string poolKey, out string localizedText)
        {
            DialogPool pool = GetPool(poolKey);
            if (pool == null)
            {
                // On a miss the key itself is returned, so callers can show it as a fallback.
                localizedText = poolKey;
                return false;
            }
            localizedText = pool.GetRandomLocalizedText();
            return true;
        }
    }

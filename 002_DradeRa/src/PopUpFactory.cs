/*
 * Builds PopUpCreationData descriptions: a prefab, optional content data and a priority, which
 * default to a new PopUpPriority when none is given. The factory only packages these and
 * instantiates nothing. The type-based overloads look the prefab up in the PopUpsListSO passed to
 * Initialize. That lookup must happen after Initialize; before it, or for a type missing from the
 * list, they log an error and return null.
 */
using UnityEngine;

    public class PopUpCreationData
    {
        private GameObject _popUpPrefab;
        private PopUpContentData _popUpContentData;
        private PopUpPriority _popUpPriority;
        
        public GameObject PopUpPrefab => _popUpPrefab;
        public PopUpContentData PopUpContentData => _popUpContentData;
        public PopUpPriority PopUpPriority => _popUpPriority;

        public PopUpCreationData(GameObject popUpPrefab, PopUpContentData contentData, PopUpPriority popUpPriority = null)
        {
            _popUpPrefab = popUpPrefab;
            _popUpContentData = contentData;
            // A null priority becomes a default PopUpPriority, so PopUpPriority is never null.
            _popUpPriority = popUpPriority ?? new PopUpPriority();
        }
        
        /// <summary>
        /// Builds a description without content data; PopUpContentData stays null.
        /// </summary>
        public PopUpCreationData(GameObject popUpPrefab, PopUpPriority priority = null)
        {
            _popUpPrefab = popUpPrefab;
            _popUpPriority = priority ?? new PopUpPriority();
        }
    }

    public static class PopUpFactory
    {
        private static PopUpsListSO _popUpsList;

        /// <summary>
        /// Must run before any type-based CreatePopUp call; a later call replaces the list.
        /// </summary>
        public static void Initialize(PopUpsListSO popUpsListSo)
        {
            _popUpsList = popUpsListSo;
        }
        
        public static PopUpCreationData CreatePopUp(GameObject popupPrefab, PopUpPriority priority = null, Transform parent = null)
        {
            return new PopUpCreationData(popupPrefab, priority);
        }
        
        public static PopUpCreationData CreatePopUp(GameObject popupPrefab, PopUpContentData contentData,
            PopUpPriority priority = null)
        {
            return new PopUpCreationData(popupPrefab, contentData, priority);
        }
        
        public static PopUpCreationData CreatePopUp(PopUpsListSO.PopUpType popUpType, PopUpContentData contentData,
            PopUpPriority priority = null)
        {
            GameObject popUp = GetPopUpPrefab(popUpType);
            // A missing prefab has already been logged by GetPopUpPrefab, so null is returned and
            // callers must check for it.
            if (popUp == null)
            {
                return null;
            }

            return CreatePopUp(popUp, contentData, priority);
        }

        public static PopUpCreationData CreatePopUp(PopUpsListSO.PopUpType popUpType, PopUpPriority priority = null)
        {
            GameObject popUp = GetPopUpPrefab(popUpType);
            if (popUp == null)
            {
                return null;
            }
            
            // Calls the prefab-plus-priority overload, so the result carries no content data.
            return CreatePopUp(popUp, priority);
        }
        
        private static GameObject GetPopUpPrefab(PopUpsListSO.PopUpType popUpType)
        {
            if(_popUpsList == null)
            {
                Debug.LogError(">>>Trying to Create Popup but PopUpFactory is not yet initialized");
                return null;
            }
            
            var popUp = _popUpsList.GetPopUp(popUpType);
            if(popUp == null)
            {
                Debug.LogError($">>>Careful! Popup of type {popUpType} not defined in PopUpList!");
                return null;
            }

            return popUp;
        }
    }

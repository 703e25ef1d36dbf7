/*
 * Holds a default cursor colour and a list of other colours, and finds a colour by its key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Sprite List", menuName = "ScriptableObjects/Sprites/CursorColorsList", order = 1)]
public class CursorColorSO : ScriptableObject
{
        public CursorColor defaultCursorColor;
        public List<CursorColor> _cursorList;
        
        /// <summary>
        /// The default is checked first, so it wins over a list entry with the same key. The loop
        /// runs over the whole list, so the last matching entry wins. Null is returned when no key
        /// matches.
        /// </summary>
        public CursorColor GetCursor(string colorKey)
        {
                CursorColor result = null;
                
                if (defaultCursorColor.colorKey == colorKey)
                {
                        return defaultCursorColor;
                }
                
                foreach (var cursor in _cursorList)
                {
                        if (cursor.colorKey == colorKey)
                        {
                                result = cursor;
                        }
                }

                return result;
        }

        public string DefaultCursor()
        {
                return defaultCursorColor.colorKey;
        }
}

[Serializable]
public class CursorColor
{
        public string colorKey;
        public Color color;
}

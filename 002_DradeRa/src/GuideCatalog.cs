/*
 * Catalog fields of a guide, filled by FirestoreGuideBackend.MapCatalog.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GuideCatalog
{
    public string category;
    public List<string> tags;
    public string difficultyLevel;
    public string language;
}

/*
 * Uses reflection to find the fields of a training module that a player may edit, so they can be
 * listed per module. GetUserEditableFields walks the module's fields and recurses into
 * ScriptableObject fields and into lists or arrays of ScriptableObjects. It records each
 * UserEditable field with a dotted path, label, owning object and group header. A synthetic
 * isModuleEnabled entry goes first when the brain lets the player toggle that module. The brain's
 * valueOverrides, matched by module index and exact path, can lock a field out or replace its
 * label. CopyFieldToRuntime later walks the same dotted path on another module instance to copy a
 * value across.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace DradeRa.Runtime
{
    public static class UserEditableFieldScanner
    {
        /// <summary>
        /// One editable field. fieldPath is dotted from the module root, with list indices as
        /// numeric segments (for example "items.2.speed"). targetObject owns the field, and
        /// groupHeader names the ScriptableObject it was found in, or is null for fields on the
        /// module itself.
        /// </summary>
        public struct UserEditableFieldInfo
        {
            public string fieldPath;

            public FieldInfo field;

            public UserEditableAttribute userAttr;

            public BrainValueAttribute brainAttr;

            public string label;

            public Type fieldType;

            public object targetObject;

            public object[] allTargets;

            public string groupHeader;

            /// <summary>
            /// Because this is a struct, the change applies to a copy and the receiver keeps its
            /// old path.
            /// </summary>
            public UserEditableFieldInfo WithFieldPath(string newPath)
            {
                UserEditableFieldInfo result = this;
                result.fieldPath = newPath;
                return result;
            }
        }

        private static readonly Dictionary<Type, List<(FieldInfo, UserEditableAttribute, BrainValueAttribute)>> _typeFieldCache = new Dictionary<Type, List<(FieldInfo, UserEditableAttribute, BrainValueAttribute)>>();

        /// <summary>
        /// Keeps only non-null modules with at least one editable field; the list position doubles
        /// as the index used for override and toggle lookups.
        /// </summary>
        public static List<(int moduleIndex, TrainingModule module)> GetUserEditableModules(DradeRa brain)
        {
            List<(int moduleIndex, TrainingModule module)> list = new List<(int moduleIndex, TrainingModule module)>();
            if (brain?.Modules == null)
            {
                return list;
            }
            for (int i = 0; i < brain.Modules.Count; i++)
            {
                TrainingModule trainingModule = brain.Modules[i];
                if (!(trainingModule == null) && GetUserEditableFields(brain, trainingModule, i).Count > 0)
                {
                    list.Add((i, trainingModule));
                }
            }
            return list;
        }

        /// <summary>
        /// Takes each index from the module's own ModuleIndex, not from its position in
        /// runtimeModules, so override and toggle lookups follow the brain's numbering. A null
        /// brain still yields fields, but with no overrides applied and no enabled toggle.
        /// </summary>
        public static List<(int moduleIndex, TrainingModule module)> GetUserEditableModulesFromRuntime(DradeRa brain, IReadOnlyList<TrainingModule> runtimeModules)
        {
            List<(int, TrainingModule)> list = new List<(int, TrainingModule)>();
            if (runtimeModules == null)
            {
                return list;
            }
            Debug.Log($"[UserEditableScanner] Scanning {runtimeModules.Count} runtime modules...");
            foreach (TrainingModule runtimeModule in runtimeModules)
            {
                if (!(runtimeModule == null))
                {
                    int moduleIndex = runtimeModule.ModuleIndex;
                    Debug.Log($"[UserEditableScanner] Module [{moduleIndex}] = {runtimeModule.GetType().Name}");
                    List<UserEditableFieldInfo> userEditableFields = GetUserEditableFields(brain, runtimeModule, moduleIndex);
                    Debug.Log($"[UserEditableScanner]   → {userEditableFields.Count} user-editable fields found.");
                    if (userEditableFields.Count > 0)
                    {
                        list.Add((moduleIndex, runtimeModule));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Fields come out with the derived type's fields before base-class fields. The enabled
        /// toggle, when allowed, is inserted at index 0 so it always appears first.
        /// </summary>
        public static List<UserEditableFieldInfo> GetUserEditableFields(DradeRa brain, TrainingModule module, int moduleIndex)
        {
            List<UserEditableFieldInfo> list = new List<UserEditableFieldInfo>();
            if (module == null)
            {
                return list;
            }
            CollectFields(brain, module, moduleIndex, "", null, list);
            if (TryBuildModuleEnabledField(brain, module, moduleIndex, out var info))
            {
                list.Insert(0, info);
            }
            return list;
        }

        /// <summary>
        /// isModuleEnabled is skipped by CollectFields and built only here. It needs four things:
        /// the brain marks the module toggleable, the brain slot at moduleIndex holds a module of
        /// the same type, the field is not locked, and the public field on TrainingModule carries
        /// UserEditable.
        /// </summary>
        private static bool TryBuildModuleEnabledField(DradeRa brain, TrainingModule module, int moduleIndex, out UserEditableFieldInfo info)
        {
            info = default(UserEditableFieldInfo);
            if (brain == null || module == null)
            {
                return false;
            }
            if (!brain.IsPlayerToggleable(moduleIndex))
            {
                return false;
            }
            if (!IsBrainModuleAt(brain, module, moduleIndex))
            {
                return false;
            }
            if (IsLockedForUser(brain, moduleIndex, "isModuleEnabled"))
            {
                return false;
            }
            FieldInfo field = typeof(TrainingModule).GetField("isModuleEnabled", BindingFlags.Instance | BindingFlags.Public);
            if (field == null)
            {
                return false;
            }
            UserEditableAttribute customAttribute = field.GetCustomAttribute<UserEditableAttribute>();
            if (customAttribute == null)
            {
                return false;
            }
            // Label falls back to "Enabled" when the attribute gives none; a non-empty override
            // label replaces either.
            string text = customAttribute.Label ?? "Enabled";
            ValueOverride valueOverride = brain.valueOverrides?.Find((ValueOverride x) => x.moduleIndex == moduleIndex && x.fieldName == "isModuleEnabled");
            if (valueOverride != null && !string.IsNullOrEmpty(valueOverride.userDisplayLabel))
            {
                text = valueOverride.userDisplayLabel;
            }
            info = new UserEditableFieldInfo
            {
                fieldPath = "isModuleEnabled",
                field = field,
                userAttr = customAttribute,
                brainAttr = field.GetCustomAttribute<BrainValueAttribute>(),
                label = text,
                fieldType = typeof(bool),
                targetObject = module,
                groupHeader = null
            };
            return true;
        }

        /// <summary>
        /// Compares types, not identity, so a separate runtime instance still matches its brain
        /// slot; an index outside the module list gives false.
        /// </summary>
        private static bool IsBrainModuleAt(DradeRa brain, TrainingModule module, int moduleIndex)
        {
            if (brain.Modules == null || moduleIndex < 0 || moduleIndex >= brain.Modules.Count)
            {
                return false;
            }
            TrainingModule trainingModule = brain.Modules[moduleIndex];
            return trainingModule != null && trainingModule.GetType() == module.GetType();
        }

        /// <summary>
        /// Recursive walk. Each field name is appended to basePath with a dot, and groupHeader is
        /// passed down to every field found under obj. Fields named m_Script or isModuleEnabled are
        /// never listed here.
        /// </summary>
        private static void CollectFields(DradeRa brain, object obj, int moduleIndex, string basePath, string groupHeader, List<UserEditableFieldInfo> result)
        {
            if (obj == null)
            {
                return;
            }
            FieldInfo[] allFieldsIncludingBase = GetAllFieldsIncludingBase(obj.GetType());
            foreach (FieldInfo fieldInfo in allFieldsIncludingBase)
            {
                if (!(fieldInfo.Name == "m_Script") && !(fieldInfo.Name == "isModuleEnabled"))
                {
                    UserEditableAttribute customAttribute = fieldInfo.GetCustomAttribute<UserEditableAttribute>();
                    BrainValueAttribute customAttribute2 = fieldInfo.GetCustomAttribute<BrainValueAttribute>();
                    // A HideInInspector field is still listed if it is UserEditable; other hidden
                    // fields are skipped, along with anything nested inside them.
                    if (!(customAttribute == null) || !(fieldInfo.GetCustomAttribute<HideInInspector>() != null))
                    {
                        string fullPath = (string.IsNullOrEmpty(basePath) ? fieldInfo.Name : (basePath + "." + fieldInfo.Name));
                        if (customAttribute != null)
                        {
                            if (IsLockedForUser(brain, moduleIndex, fullPath))
                            {
                                continue;
                            }
                            // Label order is UserEditable label, then BrainValue label, then the
                            // nicified field name; a non-empty override label then replaces
                            // whichever was chosen.
                            string text = customAttribute.Label ?? customAttribute2?.Label ?? NicifyName(fieldInfo.Name);
                            ValueOverride valueOverride = brain?.valueOverrides?.Find((ValueOverride x) => x.moduleIndex == moduleIndex && x.fieldName == fullPath);
                            if (valueOverride != null && !string.IsNullOrEmpty(valueOverride.userDisplayLabel))
                            {
                                text = valueOverride.userDisplayLabel;
                            }
                            result.Add(new UserEditableFieldInfo
                            {
                                fieldPath = fullPath,
                                field = fieldInfo,
                                userAttr = customAttribute,
                                brainAttr = customAttribute2,
                                label = text,
                                fieldType = fieldInfo.FieldType,
                                targetObject = obj,
                                groupHeader = groupHeader
                            });
                        }
                        else
                        {
                            // Fields that are not editable are only descended into when they carry
                            // BrainValue or SerializeField; a plain public field without either is
                            // ignored.
                            if (customAttribute2 == null && fieldInfo.GetCustomAttribute<SerializeField>() == null)
                            {
                                continue;
                            }
                            object value;
                            // A reflection failure on one field skips that field instead of
                            // aborting the whole scan.
                            try
                            {
                                value = fieldInfo.GetValue(obj);
                            }
                            catch
                            {
                                continue;
                            }
                            if (value == null)
                            {
                                continue;
                            }
                            Type fieldType = fieldInfo.FieldType;
                            // A ScriptableObject field is scanned under its own type name as group
                            // header, so its fields get paths like "fieldName.innerField".
                            if (typeof(ScriptableObject).IsAssignableFrom(fieldType))
                            {
                                ScriptableObject scriptableObject = value as ScriptableObject;
                                if ((object)scriptableObject != null)
                                {
                                    string symbolName = scriptableObject.GetType().Name;
                                    CollectFields(brain, scriptableObject, moduleIndex, fullPath, symbolName, result);
                                }
                            }
                            else
                            {
                                // Fields that are neither ScriptableObjects nor ILists are not
                                // descended into.
                                if (!typeof(System.Collections.IList).IsAssignableFrom(fieldType))
                                {
                                    continue;
                                }
                                System.Collections.IList iList = value as System.Collections.IList;
                                if (iList == null)
                                {
                                    continue;
                                }
                                Type listElementType = GetListElementType(fieldType);
                                // Each list element is scanned with its index as a path segment.
                                // For example, item 2 of field "items" gives the prefix "items.2"
                                // and the header "TypeName [2]", matching what
                                // ResolveOwnerOnOriginal expects.
                                if (listElementType != null && typeof(ScriptableObject).IsAssignableFrom(listElementType))
                                {
                                    Debug.Log($"[UserEditableScanner] '{obj.GetType().Name}.{fieldInfo.Name}' is List<SO> with {iList.Count} items.");
                                    for (int j = 0; j < iList.Count; j++)
                                    {
                                        ScriptableObject scriptableObject2 = iList[j] as ScriptableObject;
                                        // The first check is a plain reference test; the second
                                        // uses Unity's overloaded equality, which also rejects
                                        // destroyed objects.
                                        if (scriptableObject2 != null && !(scriptableObject2 == null))
                                        {
                                            Debug.Log($"[UserEditableScanner]   [{j}] = {scriptableObject2.GetType().Name}");
                                            string symbolName2 = $"{scriptableObject2.GetType().Name} [{j}]";
                                            CollectFields(brain, scriptableObject2, moduleIndex, $"{fullPath}.{j}", symbolName2, result);
                                        }
                                    }
                                }
                                else
                                {
                                    Debug.Log($"[UserEditableScanner] '{obj.GetType().Name}.{fieldInfo.Name}' is IList but elemType={listElementType?.Name ?? "null"}, isSO={listElementType != null && typeof(ScriptableObject).IsAssignableFrom(listElementType)}");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Locked only when an override with the same module index and exact path has
        /// isLockedForUser set. With no overrides or no match the field is unlocked, and with
        /// duplicate entries only the first match counts.
        /// </summary>
        private static bool IsLockedForUser(DradeRa brain, int moduleIndex, string fieldPath)
        {
            if (brain?.valueOverrides == null)
            {
                return false;
            }
            ValueOverride valueOverride = brain.valueOverrides.Find((ValueOverride x) => x.moduleIndex == moduleIndex && x.fieldName == fieldPath);
            return valueOverride != null && valueOverride.isLockedForUser;
        }

        /// <summary>
        /// Copies one value from originalModule onto fieldInfo.targetObject. The owner is found on
        /// the original by walking fieldPath, the same FieldInfo is read there, and the value is
        /// written to the target. An unresolved path returns silently, while exceptions are logged
        /// as warnings instead of thrown.
        /// </summary>
        public static void CopyFieldToRuntime(UserEditableFieldInfo fieldInfo, TrainingModule originalModule)
        {
            if (fieldInfo.targetObject == null || fieldInfo.field == null || originalModule == null)
            {
                return;
            }
            try
            {
                object text = ResolveOwnerOnOriginal(fieldInfo.fieldPath, originalModule);
                if (text != null)
                {
                    object value = fieldInfo.field.GetValue(text);
                    fieldInfo.field.SetValue(fieldInfo.targetObject, value);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[UserEditableFieldScanner] CopyFieldToRuntime failed on '" + fieldInfo.fieldPath + "': " + ex.Message);
            }
        }

        /// <summary>
        /// Walks every segment but the last, which is the field name itself. Numeric segments index
        /// into an IList and other segments look up a field by name, inherited ones included. For
        /// example, "items.2.speed" resolves module.items, then element 2, and returns that
        /// element, while "speed" returns the module. A missing field, null value or too-large
        /// index gives null.
        /// </summary>
        private static object ResolveOwnerOnOriginal(string fieldPath, TrainingModule originalModule)
        {
            int num = fieldPath.LastIndexOf('.');
            if (num < 0)
            {
                return originalModule;
            }
            string text = fieldPath.Substring(0, num);
            object obj = originalModule;
            string[] array = text.Split('.');
            foreach (string text2 in array)
            {
                if (obj == null)
                {
                    return null;
                }
                if (int.TryParse(text2, out var result))
                {
                    if (!(obj is System.Collections.IList iList) || result >= iList.Count)
                    {
                        return null;
                    }
                    obj = iList[result];
                    continue;
                }
                FieldInfo fieldInfo = GetAllFieldsIncludingBase(obj.GetType()).FirstOrDefault((FieldInfo x) => x.Name == text2);
                if (fieldInfo == null)
                {
                    return null;
                }
                obj = fieldInfo.GetValue(obj);
            }
            return obj;
        }

        /// <summary>
        /// Gathers public and private instance fields declared on the type and each base class,
        /// stopping before UnityEngine.Object, with derived fields first. DeclaredOnly keeps
        /// inherited public fields from being added twice, and walking the base types picks up
        /// private base fields that GetFields alone leaves out.
        /// </summary>
        private static FieldInfo[] GetAllFieldsIncludingBase(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type type2 = type; type2 != null && type2 != typeof(UnityEngine.Object); type2 = type2.BaseType)
            {
                list.AddRange(type2.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Recognises only List&lt;T&gt; and arrays; other IList types give null, so their items
        /// are not scanned.
        /// </summary>
        private static Type GetListElementType(Type listType)
        {
            if (listType.IsGenericType && listType.GetGenericTypeDefinition() == typeof(List<>))
            {
                return listType.GetGenericArguments()[0];
            }
            if (listType.IsArray)
            {
                return listType.GetElementType();
            }
            return null;
        }

        /// <summary>
        /// Strips an "m_" or "_" prefix, upper-cases the first letter and puts a space before an
        /// upper-case letter that follows a lower-case one, so "m_maxSpeed" becomes "Max Speed".
        /// Runs of capitals stay joined: "useAIPath" becomes "Use AIPath".
        /// </summary>
        private static string NicifyName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            if (name.StartsWith("m_"))
            {
                name = name.Substring(2);
            }
            else if (name.StartsWith("_"))
            {
                name = name.Substring(1);
            }
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                {
                    stringBuilder.Append(' ');
                }
                stringBuilder.Append((i == 0) ? char.ToUpper(name[i]) : name[i]);
            }
            return stringBuilder.ToString();
        }
    }
}

// Part of the host example (the Unity player's part): what a built player would hold as assets. The data files under
// Resources/ become the ScriptableObjects and TextAssets that Resources.Load answers; scene objects and prefabs are made
// with the game's own components and their serialized fields filled as a scene file would; a serialized reference that
// no builder gives gets a blank placeholder of the field's type (missing art is a blank placeholder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DradeRaHost
{
    public static class HostAssets
    {
        static readonly Assembly Game = typeof(StartupManager).Assembly;
        static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

        // ---------- Resources: the data files ----------

        /// <summary>The data files under Resources/: the stand-in reads the text files there itself (the translations);
        /// each file that is a ScriptableObject in the game (see <see cref="ResourceTypes"/>) is made and registered.</summary>
        public static void RegisterResources()
        {
            FrameLoop.ResourcesFolder = ResourcesFolder;
            foreach (KeyValuePair<string, Type> resource in ResourceTypes)
            {
                ScriptableObject asset = LoadScriptableObject(resource.Value, File.ReadAllText(Path.Combine(ResourcesFolder, resource.Key + ".json")));
                asset.name = Path.GetFileName(resource.Key);
                FrameLoop.RegisterResource(resource.Key, asset);
            }
        }

        /// <summary>The type of each data file that is a ScriptableObject in the game (Resources path: type).</summary>
        static readonly Dictionary<string, Type> ResourceTypes = new Dictionary<string, Type>
        {
            ["TrainingDefinitions"] = typeof(TrainingDefinitionsList),
            ["Trainings/DisabledTrainings"] = typeof(DisabledTrainingsSO),
            ["ResourcesDataSO"] = typeof(ResourcesDataSO),
            ["ColorPalette"] = typeof(ColorPaletteSO),
            ["Notifications"] = typeof(NotificationsSO),
            ["RankToLevelSO"] = typeof(RankToLevelConverterSO),
            ["TrainingProgressionRanks"] = typeof(TrainingProgressionRankSO),
            ["SpellIcons"] = typeof(SpellSlotIcons),
            ["SkillsByRole"] = typeof(SkillsByRoleSO),
            ["TasksForSkillEvaluation"] = typeof(TasksForSkillEvaluation),
            ["AttackRangeDisplayConfig"] = typeof(AttackRangeDisplayConfig),
            ["MovementRestrictionConfig"] = typeof(MovementRestrictionConfig),
            ["RelevantPositionsContainer"] = typeof(RelevantPositionsContainerSO),
            ["Tools/TrainingToolsHubPanel"] = typeof(UnityEngine.UIElements.PanelSettings),
            ["URLs/ServerURLs"] = typeof(ServerUrls),
        };

        /// <summary>A ScriptableObject with its serialized fields read from JSON as Unity would: public and [SerializeField]
        /// fields by name; a reference to another object is either the name of a prefab or an inline object; a
        /// [SerializeReference] value names its class in "$type".</summary>
        public static ScriptableObject LoadScriptableObject(Type type, string json)
        {
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            JsonSerializer.Create(Settings).Populate(new JsonTextReader(new StringReader(json)), so);
            FillFields(so, null, 0);
            return so;
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            Converters = { new UnityObjectConverter(), new Newtonsoft.Json.Converters.StringEnumConverter() },
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new GameTypesBinder(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            // A value that can't be read (a class that isn't built) is logged and left empty.
            Error = (sender, e) =>
            {
                if (e.CurrentObject != e.ErrorContext.OriginalObject) return;
                Console.WriteLine($"[host] data file value {e.ErrorContext.Path}: {e.ErrorContext.Error.GetBaseException().Message}");
                e.ErrorContext.Handled = true;
            },
        };

        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) => SerializedFields(type).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        sealed class GameTypesBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName) =>
                Game.GetType(typeName) ?? throw new JsonSerializationException("No game type " + typeName);

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }
        }

        sealed class UnityObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return null;
                if (token.Type == JTokenType.String) return typeof(ScriptableObject).IsAssignableFrom(objectType) ? Resources.Load((string)token, objectType) : Prefab((string)token);
                var inline = (JObject)token;
                string typeName = (string)inline["$type"];
                inline.Remove("$type");
                ScriptableObject so = ScriptableObject.CreateInstance(typeName != null ? Game.GetType(typeName) : objectType);
                serializer.Populate(inline.CreateReader(), so);
                FillFields(so, null, 0);
                return so;
            }

            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }

        // ---------- prefabs ----------

        /// <summary>A named prefab: built once, when first asked for, as an asset (its behaviours don't run until it is
        /// instantiated).</summary>
        public static void DefinePrefab(string name, Func<GameObject> build) => PrefabBuilders[name] = build;

        /// <summary>The prefab for a name that no builder defines but that names a game component (a training's manager).</summary>
        public static Func<Type, GameObject> ComponentPrefab;

        public static GameObject Prefab(string name)
        {
            if (Prefabs.TryGetValue(name, out GameObject prefab)) return prefab;
            if (!PrefabBuilders.TryGetValue(name, out Func<GameObject> build))
            {
                Type component = Game.GetType(name);
                if (component == null || !typeof(Component).IsAssignableFrom(component) || ComponentPrefab == null)
                {
                    Console.WriteLine($"[host] no prefab named {name}");
                    return null;
                }
                build = () => ComponentPrefab(component);
            }
            prefab = FrameLoop.BuildAsset(() =>
            {
                GameObject root = build();
                root.name = name;
                Fill(root);
                return root;
            });
            Prefabs[name] = prefab;
            return prefab;
        }

        // ---------- scene objects ----------

        /// <summary>A game object under a parent with the given components.</summary>
        public static GameObject Node(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type c in components) go.AddComponent(c);
            return go;
        }

        public static T Node<T>(string name, Transform parent, params Type[] more) where T : Component =>
            Node(name, parent, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>();

        /// <summary>Sets a serialized field (public or [SerializeField], in the class or a base class).</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = SerializedFields(target.GetType()).FirstOrDefault(x => x.Name == field)
                          ?? throw new MissingFieldException(target.GetType().Name, field);
            f.SetValue(target, value);
        }

        public static object Get(object target, string field) =>
            SerializedFields(target.GetType()).Concat(AllFields(target.GetType())).First(x => x.Name == field).GetValue(target);

        /// <summary>A persistent listener as the scene or prefab file holds it: the button calls the method when clicked
        /// (a call of a method of an object is kept as a <see cref="PersistentCall"/>, so that a prefab's copy calls the copy).</summary>
        public static void OnClick(Button button, UnityAction call)
        {
            if (call.Target is Object target && !call.Method.Name.Contains('<')) Persist(button, target, call.Method.Name);
            else button.onClick.AddListener(call);
        }

        /// <summary>A persistent listener of the selectable's event (Button, Toggle, Slider, TMP_Dropdown): the target's
        /// method, called with the given argument, or else with the event's value; whenOn: only when a toggle turns on.</summary>
        public static void Persist(Component owner, Object target, string method, Object argument = null, int? number = null, bool whenOn = false)
        {
            var call = owner.gameObject.AddComponent<PersistentCall>();
            call.target = target;
            call.method = method;
            call.argument = argument;
            call.number = number ?? 0;
            call.hasNumber = number.HasValue;
            call.whenOn = whenOn;
        }

        /// <summary>Gives every serialized field of the game's components under root what Unity's deserialization
        /// gives: empty lists, arrays and strings, new serializable objects, and a blank placeholder for each object
        /// reference that no builder set.</summary>
        public static void Fill(GameObject root) => Fill(root, 0);

        static void Fill(GameObject root, int depth)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
                if (mb.GetType().Assembly == Game) FillFields(mb, mb.transform, depth);
            // A selectable's graphic is the image on its object.
            foreach (Selectable selectable in root.GetComponentsInChildren<Selectable>(true))
                if (selectable.image == null) selectable.image = selectable.GetComponent<Image>();
            // The game's segmented selectors (training / survival, password / e-mail link) have two options.
            foreach (SegmentedSelector selector in root.GetComponentsInChildren<SegmentedSelector>(true))
            {
                var options = (List<SegmentedSelector.Option>)Get(selector, "_options");
                for (int i = options.Count; i < 2; i++)
                {
                    GameObject tab = Node("Option" + i, selector.transform, typeof(Button), typeof(Image));
                    options.Add(new SegmentedSelector.Option
                    {
                        tab = (RectTransform)tab.transform,
                        label = Node<TMPro.TextMeshProUGUI>("Label", tab.transform),
                        button = tab.GetComponent<Button>(),
                    });
                }
            }
        }

        /// <summary>Optional references ("Type.field", the type or the class that declares the field) that the scene
        /// leaves empty: they get no placeholder.</summary>
        public static readonly HashSet<string> LeftEmpty = new HashSet<string>();

        /// <summary>Unity's defaults for the serialized fields left empty; with an owner, also blank placeholders for
        /// the object references (a data file's own empty references stay empty, as in Unity).</summary>
        static void FillFields(object target, Transform owner, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) is object current && !(current is Object o && !o)) continue;
                // A hidden object field (MainManager.currentBody) is the game's runtime state: the scene holds none.
                if (f.FieldType == typeof(GameObject) && f.IsDefined(typeof(HideInInspector))) continue;
                if (LeftEmpty.Contains(target.GetType().Name + "." + f.Name) || LeftEmpty.Contains(f.DeclaringType.Name + "." + f.Name)) continue;
                try
                {
                    object value = Blank(f.FieldType, owner, f.Name, depth);
                    if (value != null) f.SetValue(target, value);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[host] no placeholder for {target.GetType().Name}.{f.Name}: {e.GetBaseException().Message}");
                }
            }
        }

        static object Blank(Type type, Transform owner, string name, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type)) return owner == null ? null : BlankObject(type, owner, name, depth);
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object value = Activator.CreateInstance(type);
                if (depth < 3) FillFields(value, null, depth + 1);
                return value;
            }
            return null;
        }

        /// <summary>Abstract engine types that a placeholder stands in for with a plain concrete one.</summary>
        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI),
            [typeof(Graphic)] = typeof(Image),
            [typeof(MaskableGraphic)] = typeof(Image),
            [typeof(Selectable)] = typeof(Button),
        };

        static Object BlankObject(Type type, Transform owner, string name, int depth)
        {
            if (Concrete.TryGetValue(type, out Type concrete)) type = concrete;
            if (type.IsAbstract || depth > 4) return null;
            if (type == typeof(GameObject)) return Node(name, owner);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Node(name, owner).transform;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                FillFields(so, null, depth + 1);
                return so;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // In a holder of its own, so that code that hides a reference's parent hides only the placeholder.
                Transform holder = Node(name + "Holder", owner).transform;
                GameObject go = typeof(Selectable).IsAssignableFrom(type) ? Node(name, holder, typeof(Image), type) : Node(name, holder, type);
                Fill(go, depth + 1);
                return go.GetComponent(type);
            }
            if (type.GetConstructor(Type.EmptyTypes) != null) return (Object)Activator.CreateInstance(type); // Sprite, Material...
            return null;
        }

        // ---------- reflection ----------

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type) =>
            AllFields(type).Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.DeclaringType.Assembly == Game || !typeof(Object).IsAssignableFrom(f.DeclaringType))
                                       && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference))));
    }

    /// <summary>Unity's persistent call (a listener that a scene or prefab file holds): Instantiate copies it with its
    /// target pointing at the copy; it joins its object's event when it wakes.</summary>
    public sealed class PersistentCall : MonoBehaviour
    {
        public Object target;
        public string method;
        public Object argument;
        public int number;
        public bool hasNumber, whenOn;

        void Awake()
        {
            if (TryGetComponent(out Button button)) button.onClick.AddListener(() => Call(null));
            else if (TryGetComponent(out Toggle toggle)) toggle.onValueChanged.AddListener(on => { if (on || !whenOn) Call(on); });
            else if (TryGetComponent(out Slider slider)) slider.onValueChanged.AddListener(v => Call(v));
            else if (TryGetComponent(out TMPro.TMP_Dropdown dropdown)) dropdown.onValueChanged.AddListener(i => Call(i));
        }

        void Call(object value)
        {
            // The method that takes the argument, or else the one that takes none.
            object arg = argument != null ? argument : hasNumber ? number : value;
            // A bool argument (Unity's bool persistent call) is kept as a number: 0 false, else true.
            if (hasNumber && target.GetType().GetMethod(method)?.GetParameters() is { Length: 1 } p && p[0].ParameterType == typeof(bool)) arg = number != 0;
            MethodInfo m = target.GetType().GetMethods().Where(x => x.Name == method)
                .OrderByDescending(x => x.GetParameters().Length)
                .First(x => x.GetParameters().Length == 0 || x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
            try { m.Invoke(target, m.GetParameters().Length == 0 ? new object[0] : new[] { arg }); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }
}

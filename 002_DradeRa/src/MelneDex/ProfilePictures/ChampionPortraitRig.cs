using System.Collections.Generic;
using UnityEngine;

namespace MelneDex.ProfilePictures
{
    /// <summary>
    /// Holds every champion under one parent and switches which single one is visible,
    /// so exactly one champion is ever on stage.
    ///
    /// The roster is baked onto the rig (<see cref="champions"/>) and falls back to the
    /// parent's children when the baked list is empty.
    /// </summary>
    public class ChampionPortraitRig : MonoBehaviour
    {
        [SerializeField, Tooltip("Parent transform that contains one child per champion. Defaults to this transform.")]
        private Transform championsParent;

        [SerializeField, Tooltip("Baked list of champion roots, in dropdown order. Auto-collected from children when empty.")]
        private List<GameObject> champions = new List<GameObject>();

        private GameObject _shown;

        public Transform ChampionsParent => championsParent != null ? championsParent : transform;
        public IReadOnlyList<GameObject> Champions
        {
            get
            {
                EnsureCollected();
                return champions;
            }
        }
        public int Count => Champions.Count;

        public GameObject Shown => _shown;

        /// <summary>Names of the champion roots, for the dropdown to enumerate.</summary>
        public string[] GetNames()
        {
            EnsureCollected();
            var names = new string[champions.Count];
            // Missing entries keep a placeholder name, so indices still line up with Show(int).
            for (int i = 0; i < champions.Count; i++) names[i] = champions[i] != null ? champions[i].name : "<missing>";

            return names;
        }

        /// <summary>Show the champion at <paramref name="index"/> and hide all others.</summary>
        public GameObject Show(int index)
        {
            EnsureCollected();
            // An out of range index changes nothing and returns null, leaving the current champion
            // shown.
            if (index < 0 || index >= champions.Count)
                return null;

            for (int i = 0; i < champions.Count; i++)
            {
                // Destroyed entries are skipped and not reset, so only live objects have their
                // active state changed.
                if (champions[i] == null)
                    continue;

                champions[i].SetActive(i == index);
            }

            _shown = champions[index];

            return _shown;
        }

        /// <summary>Show the champion with the given root name. Returns null if not found.</summary>
        public GameObject Show(string championName)
        {
            EnsureCollected();
            for (int i = 0; i < champions.Count; i++)
            {
                // The first matching name wins; later champions with the same name can never be
                // shown by name.
                if (champions[i] != null && champions[i].name == championName)
                {
                    return Show(i);
                }
            }

            return null;
        }

        /// <summary>Rebuild <see cref="champions"/> from the parent's children.</summary>
        public void Collect()
        {
            // Replaces the baked list in place, so any previous order is lost and the hierarchy
            // order is used instead.
            champions.Clear();
            var parent = ChampionsParent;
            for (int i = 0; i < parent.childCount; i++) champions.Add(parent.GetChild(i).gameObject);
        }

        private void EnsureCollected()
        {
            // Guard against a null list, which Unity leaves when a component is added without
            // serialized data or loaded from an asset created before the initializer.
            if (champions == null) champions = new List<GameObject>();

            // A non-empty baked list is always used as is, even if the parent's children have
            // since changed.
            if (champions.Count != 0)
                return;

            // Fall back to the children at runtime even though we can't persist the result from
            // here — better to work than to break when the baked list is missing.
            var parent = ChampionsParent;
            // With no children the list stays empty and every Show call returns null.
            if (parent.childCount > 0)
            {
                Collect();
            }
        }
    }
}

// Part of the host example: the prefabs of the reaction tests (their managers with the test's circle, texts and
// drill, as the game's prefab files make them), and their scripted players.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Reaction
    {
        public static void DefinePrefabs()
        {
            // KEY_REACTION, VISUAL_REACTION, AUDIO_REACTION, MOUSE_REACTION: one variant of the reaction time manager
            // for each drill. The circle in the middle changes after a random delay; the answer's time is measured,
            // five rounds in a row.
            foreach (Type drill in new[] { typeof(KeyReactionTimeComponent), typeof(VisualReactionTimeComponent), typeof(AudioReactionTimeComponent), typeof(MouseReactionTimeComponent) })
                DefinePrefab(drill.Name.Replace("Component", "Manager"), () =>
                {
                    GameObject root = ComponentPrefab(typeof(ReactionTimeManager));
                    var manager = root.GetComponent<ReactionTimeManager>();
                    manager.game = Node("Game", root.transform);
                    manager.testImage = Node<Image>("TestImage", manager.game.transform);
                    manager.topText = Node<TextMeshProUGUI>("TopText", manager.game.transform);
                    manager.clickToContinueText = Node<TextMeshProUGUI>("ClickToContinue", manager.game.transform);
                    manager.msText = Node<TextMeshProUGUI>("Ms", manager.game.transform);
                    manager.keyText = Node<TextMeshProUGUI>("Key", manager.game.transform);
                    manager.greenUG = Color.green;
                    manager.redUG = Color.red;
                    manager.component = (ReactionTimeComponent)Node("Drill", root.transform, drill).GetComponent(drill);
                    if (manager.component is KeyReactionTimeComponent key) key.keyText = manager.keyText;
                    if (manager.component is VisualReactionTimeComponent visual)
                    {
                        // Enemies on the four sides of the circle; the brown one (index 0) is the one to answer.
                        visual.normalColor = Blank();
                        visual.enemySprites = new[] { Blank(), Blank() };
                        visual.enemiesImages = new[] { Vector3.left, Vector3.right, Vector3.up, Vector3.down }.Select((side, i) =>
                        {
                            var enemy = Node<Image>("Enemy" + i, manager.game.transform);
                            enemy.transform.localPosition = side * 500f;
                            enemy.sprite = visual.normalColor;
                            return enemy;
                        }).ToArray();
                    }
                    // The sound to answer: a short beep (missing art: a blank clip).
                    if (manager.component is AudioReactionTimeComponent audio)
                        audio.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("Beep", 2205, 1, 44100, false);
                    return root;
                });

            // COMPLEX_REACTION: six bubbles, one for each ability key, turn around the middle; one at a time leaves
            // for the middle, to be answered with its key before it gets there.
            DefinePrefab("ComplexReactionManager", () =>
            {
                GameObject root = ComponentPrefab(typeof(ComplexReactionManager));
                var manager = root.GetComponent<ComplexReactionManager>();
                manager.game = Node("Game", root.transform).transform;
                manager.bubbles = Enumerable.Range(0, 6).Select(i =>
                {
                    GameObject slot = Node("Slot" + i, manager.game);
                    slot.transform.localPosition = Quaternion.Euler(0f, 0f, i * 60f) * Vector3.up * 360f;
                    var bubble = Node<ComplexBubble>("Bubble", slot.transform);
                    bubble.complexReactionManager = manager;
                    bubble.text = Node<Text>("Key", bubble.transform);
                    return bubble;
                }).ToArray();
                return root;
            });
        }

        /// <summary>A player's reaction: the key is pressed a fifth of a second after the change shows.</summary>
        const float ReactionTime = 0.2f;

        static Sprite Blank() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        // ---------- scripted players ----------

        /// <summary>KEY_REACTION, VISUAL_REACTION, AUDIO_REACTION: once the drill's change shows (the key to press,
        /// the brown enemy, the beep), press its key; on a round's result, any key goes on.</summary>
        public static void PlayReactionTime()
        {
            var manager = Object.FindObjectOfType<ReactionTimeManager>();
            if (manager == null || !manager.game.activeSelf) return;
            KeyAction answer = manager.component switch
            {
                KeyReactionTimeComponent key when key.keyText.gameObject.activeSelf => (KeyAction)Get(key, "_currentKey"),
                VisualReactionTimeComponent visual when visual.enemiesImages.Any(e => e.sprite == visual.enemySprites[0]) => KeyAction.evtCastAvatarSpell1,
                AudioReactionTimeComponent audio when audio.GetComponent<AudioSource>().isPlaying => KeyAction.evtCastAvatarSpell1,
                _ => KeyAction.none,
            };
            if (answer == KeyAction.none)
            {
                if (manager.clickToContinueText.gameObject.activeSelf) Flow.Press(KeyCode.Space);
                return;
            }
            Player.Wait(ReactionTime);
            Flow.Press(InputManager.GetKeyCastByAction(answer).firstKeyBind.mainKey);
        }

        /// <summary>COMPLEX_REACTION: the key of the bubble that leaves for the middle.</summary>
        public static void PlayComplexReaction()
        {
            ComplexBubble bubble = Object.FindObjectsOfType<ComplexBubble>().FirstOrDefault(b => b._isMovingToCenter);
            if (bubble == null) return;
            Player.Wait(ReactionTime);
            Flow.Press(InputManager.GetKeyCastByAction(bubble.GetKeyAction()).firstKeyBind.mainKey);
        }
    }
}

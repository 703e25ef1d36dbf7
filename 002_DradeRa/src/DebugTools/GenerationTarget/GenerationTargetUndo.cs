using System.Collections.Generic;

namespace DebugTools.GenerationTarget
{
    /// <summary>
    /// Keeps snapshots of the whole draft. Each recorded state is the draft before an edit, and at
    /// most 100 are kept, the oldest dropped first.
    /// </summary>
    public sealed class GenerationTargetUndo
    {
        private const int MAX_STEPS = 100;

        private readonly List<GenerationTargetDraft.State> _undo = new List<GenerationTargetDraft.State>();
        private readonly List<GenerationTargetDraft.State> _redo = new List<GenerationTargetDraft.State>();

        private string _lastEditKey;

        public bool CanUndo => _undo.Count > 0;
        public bool CanRedo => _redo.Count > 0;

        //Consecutive edits with the same editKey are merged into one step.
        public void Record(GenerationTargetDraft draft, string editKey = null)
        {
            // A repeated key skips the capture, so the step already held restores the state from
            // before the first edit in the run.
            if (editKey != null && editKey == _lastEditKey)
            {
                return;
            }

            _lastEditKey = editKey;
            _undo.Add(draft.Capture());
            if (_undo.Count > MAX_STEPS)
            {
                _undo.RemoveAt(0);
            }

            // A new edit makes the redo history unreachable.
            _redo.Clear();
        }

        //Ends a merged run, so the next edit records a fresh step.
        public void EndMerge()
        {
            _lastEditKey = null;
        }

        public bool Undo(GenerationTargetDraft draft)
        {
            return Step(draft, _undo, _redo);
        }

        public bool Redo(GenerationTargetDraft draft)
        {
            return Step(draft, _redo, _undo);
        }

        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
            _lastEditKey = null;
        }

        //The current state is pushed onto the opposite list before the last
        //state of the source list is restored.
        private bool Step(
            GenerationTargetDraft draft,
            List<GenerationTargetDraft.State> from,
            List<GenerationTargetDraft.State> to)
        {
            // Undo and redo always break a merge run, so the next edit is recorded fresh.
            _lastEditKey = null;
            if (from.Count == 0)
            {
                return false;
            }

            to.Add(draft.Capture());
            draft.Restore(from[from.Count - 1]);
            from.RemoveAt(from.Count - 1);
            return true;
        }
    }
}

public enum RelevelOldSource {
  // Fetch the snapshot that is currently running on Firestore ("live" tag).
  LiveTag,

  // Fetch the snapshot that was most recently deployed to the dev tag. This is
  // the intended use for a design-cleanup sync, since the dev tag reflects the
  // latest design-approved build awaiting promotion to live.
  DevTag
}

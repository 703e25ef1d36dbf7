public enum RelevelTarget {
  // Deploy to the test collection so the user can confirm before any live users see it.
  Test,

  // Deploy directly into the FTUE level group. Used for emergency hotfixes where
  // waiting on a test round trip is not acceptable.
  Live
}

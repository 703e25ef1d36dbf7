/*
 * Serializable color choice among Blue, White, Orange and Green; Blue is 0 and the default.
 */
using System;

[Serializable]
public enum ColorType { Blue, White, Orange, Green }

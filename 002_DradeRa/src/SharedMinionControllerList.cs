/*
 * Shared variable type for a list of MinionController, adding nothing to the base class.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedMinionControllerList : SharedVariable<List<MinionController>>
{
}

/// <summary>
/// Static lookup of the skills tied to a role, which loads two resource assets on first use.
/// Loading counts as done only once the role asset is loaded, so a failed load logs an error and is
/// retried on the next call. With mustBeAvailableInRoutine, the role's flags are narrowed to the
/// skills listed for evaluation.
/// </summary>
public static class SkillsByRole
{
	private static SkillsByRoleSO _skillsByRoleData;
	private static TasksForSkillEvaluation _skillsReadyInRoutine;
	
	private static bool Initialized => _skillsByRoleData != null;
	
	private static void Initialize ()
    {
		_skillsByRoleData = ResourcesFactory.Get<SkillsByRoleSO>( "SkillsByRole" );
		_skillsReadyInRoutine = ResourcesFactory.Get<TasksForSkillEvaluation>( "TasksForSkillEvaluation" );
		if( _skillsByRoleData == null || _skillsReadyInRoutine == null )
		{
			UnityEngine.Debug.LogError( ">>>SkillsByRole:Couldn't load SkillsByRoleSO properly." );
		}
	}

	public static TrainingSkillFlags GetSkillsByRole ( Role role, bool mustBeAvailableInRoutine = false )
	{
		if( !Initialized )
			Initialize();
		
		TrainingSkillFlags roleSkills = _skillsByRoleData.GetSkillsByRole( role );

		if(mustBeAvailableInRoutine)
			roleSkills &= _skillsReadyInRoutine.GetSkills().ToFlagsEnum();
		
		return roleSkills;
	}
}

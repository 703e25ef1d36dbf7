/*
 * Asset pairing each role with a set of skill flags, looked up by role.
 */
using UnityEngine;

[CreateAssetMenu (
    menuName = "ScriptableObjects/WeeklyRoutine/Skills",
    fileName = "SkillsByRole"
)]
public class SkillsByRoleSO : ScriptableObject
{
    [System.Serializable]
    protected struct SkillsByRoleData
    {
        public Role Role;
        public TrainingSkillFlags skills;
    }

    [SerializeField] protected SkillsByRoleData[] skillsByRole;

    public TrainingSkillFlags GetSkillsByRole(Role role)
    {
        // Starts at None so a role without an entry yields no skills; with duplicate roles, the
        // first entry in array order wins.
        TrainingSkillFlags roleSkills = TrainingSkillFlags.None;
        foreach( var relationship in skillsByRole)
        {
            if( relationship.Role == role)
            {
                roleSkills = relationship.skills;
                break;
            }
        }
        return roleSkills;
    }
}

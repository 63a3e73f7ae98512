/*
 * Declares enemy trigger conditions, enemy skill kinds and elements as integer codes. Each uses 0
 * for none, so a default-initialized value means no condition, skill or element.
 */
namespace CommonDefine
{
    public enum Enemy_Condition_Type
	{
        Enemy_Condition_None                = 0
		,Enemy_Condition_Under_Enmy_Hp      = 1
		,Enemy_Condition_At_Turn            = 2
		,Enemy_Condition_At_Next_Action     = 3
		,Enemy_Condition_First_Attack       = 4
	}

	public enum Enemy_Skill_Type
	{
        Enemy_Skill_None                    = 0
		,Enemy_Skill_Normal_Attack          = 1
		,Enemy_Skill_Specified_Attack       = 2
		,Enemy_Skill_Cranehptoone           = 3
		,Enemy_Skill_Summonpoison           = 4
		,Enemy_Skill_Summonpunipuni         = 5
		,Enemy_Skill_Feverdown              = 6
		,Enemy_Skill_Feverstop              = 7
		,Enemy_Skill_Skillreset             = 8
		,Enemy_Skill_Cranepowerdown         = 9
		,Enemy_Skill_Craneweightdown        = 10
		,Enemy_Skill_Absorbelement          = 11
		,Enemy_Skill_Buffshield             = 12
		,Enemy_Skill_Poison                 = 13
		,Enemy_Skill_Heal                   = 14
	}

	public enum Element
	{
        /// <summary>
        /// Elements follow the same order as the attack effects in Effect, offset by one. For
        /// example, Element_Water is 3 and Ef_Water is 2.
        /// </summary>
        Element_None                        = 0
		,Element_Fire                       = 1
		,Element_Wood                       = 2
		,Element_Water                      = 3
		,Element_Light                      = 4
		,Element_Darkness                   = 5
	}
}

/*
 * Declares SkillCardService on the InstanceService base with an empty constructor hook.
 */
using Cyterix;

public class SkillCardService : InstanceService<SkillCardService>
{
	protected override void OnConstructor()
	{
	}
}

using UnityEngine;

public class NpcActionWaitCharacterDistance :NpcActionWait
{
	public float triggetDistance;
	public float setAggro;
	public string[] hitTags;

	protected override void _waitAction()
	{
		int temp_int = Physics.OverlapSphereNonAlloc(controller.transform.position,triggetDistance, GameOptions.detectedColliders,1<< GameOptions.characterLayer);
		
		for (int i=0;i<temp_int;i++)
		{
			CharacterController temp_character = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<CharacterController>();
			
			if (temp_character == null)
				continue;
			
			bool temp_valid = false;
			
			if (hitTags!=null)
			{
				for (int o=0;o<hitTags.Length;o++)
				{
					if (temp_character.connector.gameUnit.isTagged(hitTags[o]))
					{
						temp_valid = true;
						
						break;
					}
				}
			}
			
			if (temp_valid)
			{
				if (setAggro>0)
					npcController.targetingBehaviour.addAggro(setAggro,temp_character);
				
				animStateBusy = false;
				actionIsActive = false;
				
				finishAction(true);
				
				return;
			}
		}
	}
}

/*
 * Ends a wait once a tagged character comes within triggetDistance: each wait tick queries the
 * character layer around the controller, and the first match gets optional aggro, then the action
 * finishes successfully.
 */
using UnityEngine;

public class NpcActionWaitCharacterDistance :NpcActionWait
{
	public float triggetDistance;
	public float setAggro;
	public string[] hitTags;

	protected override void _waitAction()
	{
		// Only the first hitCount entries of the shared buffer are from this query.
		int hitCount = Physics.OverlapSphereNonAlloc(controller.transform.position,triggetDistance, GameOptions.detectedColliders,1<< GameOptions.characterLayer);
		
		for (int i=0;i<hitCount;i++)
		{
			CharacterController character = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<CharacterController>();
			
			if (character == null)
				continue;
			
			bool tagMatched = false;
			
			// With hitTags null, nothing matches and this wait never ends here.
			if (hitTags!=null)
			{
				for (int o=0;o<hitTags.Length;o++)
				{
					if (character.connector.gameUnit.isTagged(hitTags[o]))
					{
						tagMatched = true;
						
						break;
					}
				}
			}
			
			if (tagMatched)
			{
				// Zero or negative setAggro adds no aggro.
				if (setAggro>0)
					npcController.targetingBehaviour.addAggro(setAggro,character);
				
				animStateBusy = false;
				actionIsActive = false;
				
				finishAction(true);
				
				return;
			}
		}
	}
}

/// <summary>
/// Shows a "Deal With It!" balloon for 2, then hits the character itself with zero values carrying
/// only itemOnHitPerks, undodgeably, and finishes immediately.
/// </summary>
public class CharacterActionDealWithIt : CharacterController.Action
{
    protected override void _startAction()
    {
        controller.myTalkBalloon = TalkBalloonBehaviour.create("Deal With It!", controller.characterPrefab.flyingNumbers, controller, 2f);
        DamageDealer.dealGenericDamage(controller.damageReceiver, 0, 0, itemOnHitPerks, "true", controller, DamageDealerTypes.Self, DamageDealer.HitFlags.CannotBeDodged, 0f);

        animStateBusy = false;
        actionIsActive = false;
        finishAction();
    }
}

/*
 * Waits until timeout seconds pass and then ends with failure, calling the overridable _waitAction
 * every 0.1 s so subclasses can end early. A timeout of zero or less waits with no limit.
 */
using UnityEngine;

public class NpcActionWait : CharacterController.Action
{
    public float timeout;
    private float actionStartTime;
    private float lastCheckTime;
    private float checkTime=0.1f;

    protected override void _initAction()
    {
        actionStartTime = EvilTimer.time(0);
        // Zero makes the first _handleAction run _waitAction straight away.
        this.lastCheckTime = 0;
    }

    protected override void _handleAction()
    {
        if (EvilTimer.time(0) > this.lastCheckTime + this.checkTime)
        {
            this.lastCheckTime = EvilTimer.time(0);
            this._waitAction();
        }  
        
        if (this.timeout > 0 && EvilTimer.time(0) > this.actionStartTime + this.timeout)
        {
            // Both flags are cleared before finishing, and the subclass does the same on success.
            this.animStateBusy = false;
            this.actionIsActive = false;
            this.finishAction(false);
        }
    }

    protected virtual void _waitAction()
    {

    }
}

/*
 * Walks the NPC straight toward its target offset for a short, bounded time. It succeeds when the
 * optional distance or time budget runs out or the target is reached. It fails when the NPC
 * stalls, when 1.2 s pass, or when the target point is on a harmful tile. Each frame runs the
 * stall check first, then the time cap, then the budgets, then steering around harmful tiles by 45
 * degree turns.
 */
using UnityEngine;

using System;

public class NpcActionMovement : CharacterController.Action
{
    /// <summary>
    /// Optional budgets, where null disables the limit; distance shrinks by expected travel (speed
    /// times frame delta), not by measured movement.
    /// </summary>
    public float? distance;
    public float? time;
    public float targetOffsetMul;

    float walkStartTime;
    float lastTimeoutTimeCheck;
    Vector3 lastTimeoutPositionCheck;
    /// <summary>
    /// Stall detection: every 0.3 s, moving less than 0.5*0.3*speed adds 0.3 s of buildup, and more
    /// than 0.5 s fails, so it takes two slow checks in a row (0.6 s). At speed 4 each check needs
    /// 0.6 units of movement.
    /// </summary>
    float timeoutBuildupTime;
    float walkBlockedMovementTimeout = 0.5f;
    float walkNormalMovementTimeout = 1.2f;
    float walkMovementTimeoutCheckPeriod = 0.3f;

    protected override void _startAction()
    {
        controller.freeMovement = false;
        walkStartTime = EvilTimer.time(0);
    }
    protected override void _handleAction()
    {
        if (EvilTimer.time(0) > lastTimeoutTimeCheck + walkMovementTimeoutCheckPeriod)
        {
            lastTimeoutTimeCheck = EvilTimer.time(0);
            if (Vector3.Distance(controller.transform.position, lastTimeoutPositionCheck) < 0.5f * walkMovementTimeoutCheckPeriod * controller.currentSpeed)
            {
                this.timeoutBuildupTime += this.walkMovementTimeoutCheckPeriod;
            }
            else
            {
                this.timeoutBuildupTime = 0;
            }

            if (this.timeoutBuildupTime > this.walkBlockedMovementTimeout)
            {
                finishAction(false);
                return;
            }

            lastTimeoutPositionCheck = controller.transform.position;
        }

        // The cap is measured from _startAction, so a walk never lasts past 1.2 s, and reaching
        // the cap counts as failure rather than success.
        if (EvilTimer.time(0) > walkStartTime + this.walkNormalMovementTimeout)
        {
            finishAction(false);
            return;
        }

        if (distance != null)
        {
            float deltaSpace = controller.currentSpeed * EvilTimer.timers[0].deltaTime;
            distance = distance - deltaSpace;
        }

        if (time != null)
        {
            time = time - EvilTimer.timers[0].deltaTime;
        }

        Vector3 direction = npcController.target.getDirection(targetOffsetMul);
        // Probes the whole offset vector before it is flattened, so a target point that lies on a
        // harmful tile aborts the walk.
        if (controller.getHarmfulTileRpgUnit(controller.transform.position+ direction) != null)
        {
            finishAction(false);
            return;
        }

        if (distance != null && distance <= 0)
        {
            finishAction(true);
            return;
        }

        if (time != null && time <= 0)
        {
            finishAction(true);
            return;
        }

        // Height is ignored, so within 0.05 units horizontally the target counts as reached.
        direction.y = 0;
        if (direction.magnitude < 0.05f)
        {
            finishAction(true);
            return;
        }

        direction.Normalize();

        // Tries the direct heading, then the heading turned by 45, 90 and 135 degrees. It moves
        // along the first whose point 0.2 units ahead has no harmful tile. If all four are blocked
        // the NPC does not move this frame but still turns to face the target.
        for (int i = 0; i < 4; i++)
        {
            if (controller.getHarmfulTileRpgUnit(controller.transform.position + direction * 0.2f) == null)
            {
                controller.move(direction.x, direction.z);
                break;
            }
            direction = Quaternion.Euler(0, 45, 0) * direction;
        }

        npcController.setDirectionToFaceTarget();
    }
}

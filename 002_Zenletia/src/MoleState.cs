/*
 * Per-state behaviour for a MoleHole. Each class is built with the hole as its owner and starts an
 * animation clip and tween in Enter. Update then moves the sprite along a curve by elapsed state
 * time until a limit, and then asks the owner to switch state. The chain is POP to EXPOSE, EXPOSE
 * and FAKE to HIDE, and HIDE and DEAD to EMPTY. Clip names are the mole type's enum name plus a
 * suffix.
 */
using UnityEngine;

public class MoleStatePop : MoleStateBase
{
    /// <summary>
    /// SetOwner gives stateOwner, which every override below reads, so each state belongs to one
    /// hole.
    /// </summary>
    public MoleStatePop(MoleHole moleHole)
    {
        SetOwner(moleHole);
    }

    public override void Enter()
    {
        stateOwner.moleSprite.gameObject.SetActive(true);
        // The clip name is built from the enum name, so a HELMET mole plays HELMET_POP; each type
        // needs a clip with that name.
        stateOwner.spriteAnimation.Play(string.Format("{0}_POP", stateOwner.moleType));
        stateOwner.helmet.SetHelmet(stateOwner.moleType);
        stateOwner.moleSpritePopTween.ResetToBeginning();
        stateOwner.moleSpritePopTween.PlayForward();

        base.Enter();
    }

    public override void Update(float deltaTime)
    {
        // In this branch the ratio stays below 1. For example, stateTime 0.15 with maxPopTime 0.3
        // samples popCurve at 0.5. Once stateTime reaches maxPopTime, the mole switches to EXPOSE
        // instead of sampling again.
        if(stateTime < maxPopTime)
        {
            UpdateSprite(stateOwner.popCurve, stateTime / maxPopTime);
        }
        else
        {
            stateOwner.ChangeState(MoleHoleStateType.EXPOSE);
        }
        base.Update(deltaTime);
    }

    public override void Exit()
    {
        base.Exit();
    }
}

public class MoleStateFake : MoleStateBase
{

    public MoleStateFake(MoleHole moleHole)
    {
        SetOwner(moleHole);
    }
    public override void Enter()
    {
        // The setup matches Pop, but it uses the fake tween and enables the sprite last. Its curve
        // run ends in HIDE rather than EXPOSE, so a fake mole never reaches the idle state.
        stateOwner.moleSpriteFakeTween.ResetToBeginning();
        stateOwner.moleSpriteFakeTween.PlayForward();
        stateOwner.spriteAnimation.Play(string.Format("{0}_POP", stateOwner.moleType));
        stateOwner.helmet.SetHelmet(stateOwner.moleType);
        stateOwner.moleSprite.gameObject.SetActive(true);

        base.Enter();
    }

    public override void Update(float deltaTime)
    {
        if (stateTime < maxPopTime)
        {
            UpdateSprite(stateOwner.fakeCurve, stateTime / maxPopTime);
        }
        else
        {
            stateOwner.ChangeState(MoleHoleStateType.HIDE);
        }
        base.Update(deltaTime);
    }

    public override void Exit()
    {
        base.Exit();
    }
}

public class MoleStateExpose : MoleStateBase
{
    public MoleStateExpose(MoleHole moleHole)
    {
        SetOwner(moleHole);
    }

    public override void Enter()
    {
        stateOwner.spriteAnimation.Play(string.Format("{0}_IDLE", stateOwner.moleType));
        SetUpPosition();

        base.Enter();
    }

    public override void Update(float deltaTime)
    {
        // The mole stays idle with no per-frame work until exposeTime, which is read from the
        // owner rather than a base limit, and then hides.
        if(stateTime < stateOwner.exposeTime)
        {
            
        }
        else
        {
            stateOwner.ChangeState(MoleHoleStateType.HIDE);
        }
            

        base.Update(deltaTime);
    }

    public override void Exit()
    {
        base.Exit();
    }
}

public class MoleStateHide : MoleStateBase
{

    public MoleStateHide(MoleHole moleHole)
    {
        SetOwner(moleHole);
    }

    public override void Enter()
    {
        // prevState tells how the mole got here. After FAKE it plays only the fake-hide tween and
        // sets no new clip, so the clip from the fake pop keeps playing.
        if(stateOwner.prevState == MoleHoleStateType.FAKE)
        {
            stateOwner.moleSpriteFakeHideTween.ResetToBeginning();
            stateOwner.moleSpriteFakeHideTween.PlayForward();
        }
        else
        {
            // A HELMET mole with touchCount 1 plays the takeoff clip. Helmets at any other count,
            // and all other types, replay their _POP clip while the pop tween runs in reverse.
            if (stateOwner.moleType != MoleType.HELMET)
            {
                stateOwner.spriteAnimation.Play(string.Format("{0}_POP", stateOwner.moleType));
            }
            else if (stateOwner.touchCount == 1)
            {
                stateOwner.spriteAnimation.Play("HELMET_IDLE_TAKEOFF");
            }
            else
            {
                stateOwner.spriteAnimation.Play(string.Format("{0}_POP", stateOwner.moleType));
            }
            stateOwner.moleSpritePopTween.ResetToBeginning();
            stateOwner.moleSpritePopTween.PlayReverse();
        }
        base.Enter();
    }

    public override void Update(float deltaTime)
    {
        if(stateTime < maxHideTime)
        {
            if(stateOwner.prevState == MoleHoleStateType.FAKE)
            {
                // After FAKE the fake curve is walked backwards. With maxHideTime 0.4 and
                // stateTime 0.1 it samples 1 - 0.25 = 0.75, retracing the fake pop.
                UpdateSprite(stateOwner.fakeCurve, 1 - stateTime / maxHideTime);
            }
            else
            {
                UpdateSprite(stateOwner.hideCurve, stateTime / maxHideTime);
            }
                
        }
        else
        {
            // EMPTY follows once maxHideTime has passed, whichever branch ran.
            stateOwner.ChangeState(MoleHoleStateType.EMPTY);
        }    
        base.Update(deltaTime);
    }

    public override void Exit()
    {
        base.Exit();
    }
}

public class MoleStateDead : MoleStateBase
{
    public MoleStateDead(MoleHole moleHole)
    {
        SetOwner(moleHole);
    }

    public override void Enter()
    {
        // The dead clip plays while the pop tween reverses. deadCurve is sampled over maxHideTime,
        // the same span as a hide, before the switch to EMPTY.
        stateOwner.spriteAnimation.Play(string.Format("{0}_DEAD", stateOwner.moleType));
        stateOwner.moleSpritePopTween.ResetToBeginning();
        stateOwner.moleSpritePopTween.PlayReverse();

        base.Enter();
    }

    public override void Update(float deltaTime)
    {
        if (stateTime < maxHideTime)
        {
            UpdateSprite(stateOwner.deadCurve, stateTime / maxHideTime);
        }
        else
        {
            
            stateOwner.ChangeState(MoleHoleStateType.EMPTY);
        }
        base.Update(deltaTime);
    }

    public override void Exit()
    {
        base.Exit();
    }
}

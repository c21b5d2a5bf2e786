/*
 * Runs the character that throws acorns at the boss. Initialize finds the child objects and loads
 * the acorn prefab, and it must run before any throw. ThrowAcorn computes an aim angle toward the
 * boss head and turns the character to face it. It then plays the throw animation and spawns a
 * hidden acorn with damage, tag, collider and sprite set for its type. After 0.45 seconds the
 * acorn is shown and launched at the set speed. PowerUp plays its own animation and keeps an
 * energy sprite flickering while the powerup flag stays true.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using ZenleTia.Extensions;
using UnityEngine;

public class IngameCon : MonoBehaviour
{
    /// <summary>
    /// Each type maps to {sprite name, Spine throw animation}; Thunder uses the normal "attack"
    /// animation.
    /// </summary>
    private Dictionary<BossController.AcornType, string[]> acornSpriteNames = new Dictionary<BossController.AcornType, string[]>()
    {
        {
            BossController.AcornType.Normal,
            new string[2]
            {
                "boss_con_dotori",
                "attack"
            }
        },
        {
            BossController.AcornType.Combo,
            new string[2]
            {
                "boss_con_dotori_combo",
                "attack_combo"
            }
        },
        {
            BossController.AcornType.Big,
            new string[2]
            {
                "boss_con_dotori_continue",
                "attack_continue"
            }
        },
        {
            BossController.AcornType.Thunder,
            new string[2]
            {
                "item20_shop_lightning_normal",
                "attack"
            }
        }
    };
    private SkeletonAnimation spine;
    private IngameBoss boss;
    private GameObject acornsPosition;
    private GameObject acornPrefab;
    private SpriteRenderer powerUpEnergy;
    private bool powerup;
    private bool flipped;
    public float speed;

    public IngameCon()
    {
    }

    public void Initialize(IngameBoss boss)
    {
        this.spine = this.transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        this.acornsPosition = this.transform.FindChild("acorns").gameObject;
        this.powerUpEnergy = this.transform.FindChild("powerup").GetComponent<SpriteRenderer>();
        this.acornPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "Dotori_acorn");
        this.boss = boss;
    }

    public void PowerUp()
    {
        this.powerup = true;
        this.DoAction("friends_skill_powerup", false);
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_con_powerup");
        this.StartCoroutine(this.PowerUpEnergy());
    }

    private IEnumerator PowerUpEnergy()
    {
        this.powerUpEnergy.gameObject.SetActive(true);
        // Mirrors the sprite every 0.1 seconds until powerup is false, then hides it.
        while (this.powerup)
        {
            this.powerUpEnergy.flipX = !this.powerUpEnergy.flipX;
            yield return (object) new WaitForSeconds(0.1f);
        }
        this.powerUpEnergy.gameObject.SetActive(false);
    }

    private TrackEntry DoAction(string animationName, bool loop)
    {
        this.spine.Skeleton.SetToSetupPose();
        TrackEntry trackEntry = this.spine.state.SetAnimation(0, animationName, loop);
        // Queues an idle loop after the one-shot action, so the character returns to idle by
        // itself.
        this.spine.state.AddAnimation(0, "idle", true, 0.0f);
        return trackEntry;
    }

    private void Flip()
    {
        this.flipped = !this.flipped;
        // The spawn point moves to x = 25 when flipped and -25 otherwise, keeping it on the side
        // the character faces.
        this.acornsPosition.transform.SetLocalpositionX(this.flipped ? 25f : -25f);
        this.spine.skeleton.FlipX = this.flipped;
    }

    public void ThrowAcorn(BossController.AcornType type)
    {
        this.StartCoroutine(this.ConThrowAcorn(type));
    }

    private IEnumerator ConThrowAcorn(BossController.AcornType type)
    {
        float angle = this.CalculateAngle();
        // Flips when the sign of the angle disagrees with the facing. The angle is then computed
        // again, because flipping moves the launch point and changes the offsets.
        if (angle < 0.0f != this.flipped)
        {
            this.Flip();
            angle = this.CalculateAngle();
        }
        TrackEntry track = this.DoAction(this.acornSpriteNames[type][1], false);
        GameObject go = NGUITools.AddChild(this.acornsPosition, this.acornPrefab);
        // The boss computes the damage when the acorn is spawned, before the acorn flies.
        go.GetComponent<IngameAcorn>().Initialize(this.boss, this.boss.prepareDamaged(type), type);
        go.SetActive(false);
        go.tag = SingletonGameobject<BossController>.instance.GetTagByAcornType(type);
        // Big acorns get a collider radius of 40; every other type gets 22.
        go.GetComponent<CircleCollider2D>().radius = type == BossController.AcornType.Big ? 40f : 22f;
        go.GetComponent<SpriteRenderer>().sprite = UnitySpriteColleciton.GetSprite(this.acornSpriteNames[type][0]);
        yield return (object) new WaitForSeconds(0.3f);
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_con");
        yield return (object) new WaitForSeconds(0.15f);
        go.SetActive(true);
        Rigidbody2D component = go.GetComponent<Rigidbody2D>();
        // A non-negative angle starts from left and a negative one from right, then the vector is
        // rotated by the angle in radians.
        Vector2 direction = (angle >= 0.0f ? Vector2.left : Vector2.right).RotateRad(angle);
        Vector2 vector2 = direction * this.speed;
        Debug.DrawRay(this.acornsPosition.transform.position, (Vector3) direction, Color.red, 1f);
        component.velocity = vector2;
    }

    private float CalculateAngle()
    {
        Vector3 headPosition = this.boss.HeadPosition;
        Vector3 position = this.acornsPosition.transform.position;
        Debug.DrawLine(position, headPosition, Color.white, 1f);
        float halfGravity = Physics2D.gravity.y * 0.5f;
        float deltaY = position.y - headPosition.y;
        float deltaX = position.x - headPosition.x;
        float speed = this.speed;
        // Projectile launch-angle test. A discriminant of zero or less means no real solution at
        // this speed, so the method throws flat at angle 0. Otherwise it takes the lower root.
        // Example: with gravity y of -9.81, speed 10, deltaX -10 and deltaY 0, the discriminant is
        // 10000 - 2405.9 = 7594.1, its root is 87.14, and the angle is atan(12.86 / 49.05) ≈ 0.256
        // radians.
        float discriminant = speed * speed * speed * speed - halfGravity * (halfGravity * (deltaX * deltaX) + 2f * deltaY * (speed * speed));
        if (discriminant <= 0.0f)
            return 0.0f;
        discriminant = Mathf.Sqrt(discriminant);
        return Mathf.Atan((speed * speed - discriminant) / (halfGravity * deltaX));
    }
}

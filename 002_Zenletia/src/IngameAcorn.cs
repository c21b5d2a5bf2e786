/*
 * Tracks one acorn against the boss. With zero virtual HP, it calls BossController.SetSlow once
 * when it comes within 0.45 units of a living boss. Entering a GameController-tagged trigger calls
 * the boss's recoverPreparedDamage with the acorn's type.
 */
using UnityEngine;

public class IngameAcorn : MonoBehaviour
{
	private IngameBoss boss;
	private int remainVirtualHp;
	private BossController.AcornType type;
	private bool checkDistance;
	private Rigidbody2D rigidBody;

	public void Initialize(IngameBoss targetBoss, int virtualHp, BossController.AcornType type)
	{
		boss = targetBoss;
		remainVirtualHp = virtualHp;
		this.type = type;

		rigidBody = GetComponent<Rigidbody2D>();
		checkDistance = (virtualHp == 0);
	}

	void Update()
	{
		if(checkDistance){
			if(boss.IsDead){
				checkDistance = false;
				return;
			}

			float dist = Vector3.Distance(boss.transform.position, transform.position);
			if(dist < 0.45f){
				checkDistance = false;

				SingletonGameobject<BossController>.instance.SetSlow();
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.CompareTag("GameController") && boss != null)
			boss.recoverPreparedDamage(type);
	}
}

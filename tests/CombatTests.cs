using System;
using System.Collections.Generic;
using System.Linq;
using PicaVoxel;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CombatTests : GameTest {
	private readonly ITestOutputHelper _out;
	public CombatTests(ITestOutputHelper output) { _out = output; }

	private static MechBodyPart part(Component owner, MechBodyPartType type) => owner.GetComponentsInChildren<MechBodyPart>().First(p => p.PartType == type);
	private static Collider chunk(MechBodyPart p) => p.GetComponentInChildren<Chunk>().GetComponent<Collider>();

	[Fact]
	public void Scratch_Melee() {
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 2");
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		var enemy = (FirstPersonMover)Singleton<CharacterTracker>.Instance.GetEnemyCharacters()[0];
		enemy.transform.position = Vector3.zero;
		enemy.transform.eulerAngles = Vector3.zero;
		Do("wait 0.1");
		MechBodyPart head = part(enemy, MechBodyPartType.Head);
		_out.WriteLine("head at " + head.transform.position);
		SwordHitArea sword = player.GetComponentInChildren<SwordHitArea>();
		Transform blade = sword.transform;
		player.GetCharacterModel().OnSwordSwingStarted();
		blade.rotation = Quaternion.Euler(0, 0, -90);
		blade.position = new Vector3(-0.5f, 1.45f, -0.5f);
		Do("wait 0.05");
		_out.WriteLine("sword e1 " + sword.EdgePoint1.position + " e2 " + sword.EdgePoint2.position + " active " + sword.IsDamageActive());
		sword.SendMessage("OnTriggerEnter", chunk(head));
		blade.position = new Vector3(-0.5f, 1.45f, 0.5f);
		Do("wait 0.05");
		_out.WriteLine("sword e1 " + sword.EdgePoint1.position + " e2 " + sword.EdgePoint2.position);
		Frame f = head.GetComponent<Volume>().GetCurrentFrame();
		_out.WriteLine("head active voxels " + f.Voxels.Count(v => v.Active) + " / " + f.Voxels.Length);
		_out.WriteLine("alive " + enemy.IsAlive() + " killer " + enemy.GetKiller());
		_out.WriteLine("severed " + UnityEngine.Object.FindObjectsOfType<SeveredBodyPart>().Length);
	}

	[Fact]
	public void Scratch_Limb_And_Block() {
		Boot();
		Do("call TitleScreenUI.OnPlayEndlessButtonClicked", "wait 2");
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		var enemy = (FirstPersonMover)Singleton<CharacterTracker>.Instance.GetEnemyCharacters()[0];
		enemy.transform.position = Vector3.zero;
		enemy.transform.eulerAngles = Vector3.zero;
		Do("wait 0.1");
		MechBodyPart torso = part(enemy, MechBodyPartType.Torso);
		MechBodyPart arm = part(enemy, MechBodyPartType.LeftArm);
		_out.WriteLine("torso at " + torso.transform.position + " arm " + arm.transform.position);
		SwordHitArea sword = player.GetComponentInChildren<SwordHitArea>();
		Transform blade = sword.transform;
		player.GetCharacterModel().OnSwordSwingStarted();
		blade.rotation = Quaternion.identity;
		blade.position = new Vector3(-0.3f, 0.6f, -0.5f);
		Do("wait 0.05");
		_out.WriteLine("sword e1 " + sword.EdgePoint1.position + " e2 " + sword.EdgePoint2.position + " active " + sword.IsDamageActive());
		sword.SendMessage("OnTriggerEnter", chunk(torso));
		blade.position = new Vector3(-0.3f, 0.6f, 0.5f);
		Do("wait 0.05");
		Frame f = torso.GetComponent<Volume>().GetCurrentFrame();
		_out.WriteLine("torso active voxels " + f.Voxels.Count(v => v.Active) + " / " + f.Voxels.Length);
		_out.WriteLine("alive " + enemy.IsAlive() + " armdamaged " + enemy.IsDamaged(MechBodyPartType.LeftArm) + " armparent " + arm.transform.parent.name + " owner " + arm.GetOwner());
		player.GetCharacterModel().OnSwordCutFinished();

		// block
		Singleton<UpgradeManager>.Instance.IncreaseSkillPoints();
		Singleton<UpgradeManager>.Instance.IncreaseSkillPoints();
		Singleton<UpgradeManager>.Instance.BuyUpgrade(UpgradeType.BlockSwords);
		Singleton<UpgradeManager>.Instance.BuyUpgrade(UpgradeType.UnbalanceOpponent);
		var enemy2 = (FirstPersonMover)Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.Swordsman1, new Vector3(3, 0, 0), Vector3.zero).GetComponent<FirstPersonMover>();
		Do("wait 0.1");
		enemy2.SetEquippedWeaponType(WeaponType.Sword);
		_out.WriteLine("enemy2 weapon " + enemy2.GetEquippedWeaponType());
		enemy2.GetCharacterModel().OnSwordSwingStarted();
		SwordBlockArea enemyBlock = enemy2.GetComponentInChildren<SwordBlockArea>();
		SwordBlockArea playerBlock = player.GetComponentInChildren<SwordBlockArea>();
		enemyBlock.SendMessage("OnTriggerEnter", playerBlock.GetComponent<Collider>());
		_out.WriteLine("enemy2 swinging " + enemy2.IsSwingingMeleeWeapon() + " bounceUnb " + enemy2.GetCharacterModel().UpperAnimator.GetBool("BounceSwordUnbalanced") + " bounce " + enemy2.GetCharacterModel().UpperAnimator.GetBool("BounceSword") + " recover " + enemy2.GetCharacterModel().UpperAnimator.GetFloat("UnbalancedRecoverSpeed") + " player played " + player.GetCharacterModel().UpperAnimator.PlayedState);
	}
}

/*
 * Shows and hides an enemy HUD object. The HUD starts hidden and hides again whenever this
 * object's renderer becomes invisible. ShowEnemyHUD(time) shows it and schedules a hide on the
 * enemy's timer after the given time.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyCanvasCtrl : BaseCanvasCtrl {
	public GameObject enemyHUD;
	public BaseEnemyEntity Enemy {
		get { return entity as BaseEnemyEntity; }
	}

	protected override void Start() {
		HideEnemyHUD();
	}

	public static class Signals {
		public const string CanvasChange = "canvasChange";
	}

	private void OnBecameInvisible() {
		HideEnemyHUD();
	}

	protected override void CheckCanvasUpdates() {

	}

	public void ShowEnemyHUD(float time) {
		Enemy.Timer.SetTimeout(() => { HideEnemyHUD(); }, time, TimeProcessMode.IDLE);
		ShowEnemyHUD();
	}

	public void ShowEnemyHUD() {
		enemyHUD.SetActive(true);
	}

	public void HideEnemyHUD() {
		enemyHUD.SetActive(false);
	}
}

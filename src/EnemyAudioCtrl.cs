/// <summary>
/// Runs CheckAudioSources every frame while the game is unpaused, and skips the base Start.
/// </summary>
public class EnemyAudioCtrl : BaseAudioCtrl {
	public BaseEnemyEntity Enemy {
		get { return entity as BaseEnemyEntity; }
	}

	protected override void Start() {

	}

	protected override void Update() {
		if (!GameManager.PlayState.isPaused) {
			CheckAudioSources();
		}
	}
}

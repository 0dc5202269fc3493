/*
 * Keeps score, combo and hit statistics for one rhythm level, animates the HUD score, combo and
 * song-progress widgets, and shows the ending panels. Start counts the level's scoring enemies to
 * get the best possible virtual score. Each kill reported to AddScore adds 100 times the current
 * combo, and currentScore scales the total into a 0 to 1,000,000 display range. ResetCombo handles
 * a miss. A run ends through PublicLevelCleared, which writes best scores, stars and Steam stats
 * into Global.currentSaveData before filling the victory panel, or through GameOver, whose
 * gameOver flag makes a later LevelCleared skip all of that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Steamworks;

/// <summary>
/// Every serialized reference is used without a null check, so each must be assigned in the scene.
/// Only Start sets gameOver and gameOverPanelIsUp back to false.
/// </summary>
public class ScoreManager : MonoBehaviour {
	//Start and Restart
	public static CleanEvents OnLevelEnd;
	//Combo
	public static CleanEvents OnComboAdded;
	/// <summary>
	/// Both combo events are raised with null checks. OnComboAdded fires before the combo grows,
	/// and OnComboReset fires before the miss counters change.
	/// </summary>
	public static CleanEvents OnComboReset;

	// GENERIC DEPENDENCIES
	[Header("Dependencies")]
	[SerializeField] private MetronomePro metronome;
	[SerializeField] private GameSceneSFX sfx;
	[SerializeField] private EnemiesSpawner enemiesSpawner;
	[SerializeField] private GameManager gameManager;
	[SerializeField] private PauseMenuManager pauseManager;
	[SerializeField] private AudioSource musicSource;

	// VICTORY AND FAIL STUFF
	[Header("Victory or Fail Stuff")]
	[SerializeField] private GameObject victoryPanel;
	/// <summary>
	/// LevelCleared makes exactly one of these two active, chosen by whether the score reached
	/// Global.scoreStars1.
	/// </summary>
	[SerializeField] private GameObject victoryMode_Cleared;
	[SerializeField] private GameObject victoryMode_Failed;
	[SerializeField] private Text victoryTitleAuthor;
	[SerializeField] private Text victorySongArtist;
	[SerializeField] private Text victoryBest;
	[SerializeField] private Text victoryDifficulty;
	[SerializeField] private Text victoryScore;
	[SerializeField] private Text victoryStats_Kills;
	[SerializeField] private Text victoryStats_Misses;
	[SerializeField] private Text victoryStats_Streak;
	[SerializeField] private Text victoryStats_Combo;
	[SerializeField] private Animator starAnim_left, starAnim_right, starAnim_center;
	/// <summary>
	/// LevelCleared and StarsAnimation index entries 0 to 2 and read their StarAnimEvents and
	/// Animator components, so at least three stars carrying both components are needed.
	/// </summary>
	[SerializeField] private Image[] victoryStars;

	// DEFEAT ANIMATION STUFF (also victory)
	// (only visual)
	[Header("GameOver Stuff")]
	[SerializeField] private GameObject defeatPanel;
	[SerializeField] private Text defeatTitleAuthor;
	[SerializeField] private Text defeatSongArtist;

	// TUTORIAL STUFF
	[Header("Tutorial Stuff")]
	[SerializeField] private GameObject tutoClearPanel;
	[SerializeField] private Text tutoClearTitle;
	/// <summary>
	/// LevelCleared copies one of these two strings into tutoClearTitle, chosen by the tutorial
	/// type.
	/// </summary>
	[SerializeField] private string tutoControlTitle;
	[SerializeField] private string tutoEnemiesTitle;

	//LEVEL EDITOR STUFF
	[Header("Level Editor Stuff")]
	[SerializeField] private GameObject levelEditorClearPanel;

	//SCORE & COMBO COUNTERS
	[Header("Score & Combo Counters")]
	[SerializeField] private GameObject scoreCountingAndComboPanel;
	[SerializeField] private Color scoreStarsLit;
	[SerializeField] private Color scoreStarsUnlit;
	/// <summary>
	/// currentCompletion jumps to the new fraction on each kill, while delayedCompletion follows it
	/// over scoreFillDuration in AddScoreAnim.
	/// </summary>
	[SerializeField] private Image delayedCompletion;
	[SerializeField] private Image currentCompletion;
	/// <summary>
	/// These two end points define the line on which CompletionPos places the star-threshold
	/// markers.
	/// </summary>
	[SerializeField] private RectTransform completionTop;
	[SerializeField] private RectTransform completionBot;
	[SerializeField] private RectTransform stars3;
	[SerializeField] private RectTransform stars2;
	[SerializeField] private RectTransform stars1;
	[SerializeField] private Text scoreCountText;
	[SerializeField] private Text comboText;
	[SerializeField] private AnimationCurve comboTextAnim;
	[SerializeField] private ParticleSystem comboParticles;
	[SerializeField] private ParticleSystemRenderer comboParticlesRenderer;
	[SerializeField] private Material easyParticles, mediumParticles, hardParticles;
	[SerializeField] private Text reachPerfect;
	/// <summary>
	/// All three arrays are unlit in SetupScoreStars and lit by AddScoreAnim as the delayed score
	/// passes each threshold.
	/// </summary>
	[SerializeField] private Image[] reach1Stars;
	[SerializeField] private Image[] reach2Stars;
	[SerializeField] private Image[] reach3Stars;
	/// <summary>
	/// Length in seconds of each tween from the old displayed score to the new one.
	/// </summary>
	[SerializeField] private float scoreFillDuration;
	[SerializeField] private float scoreCountOffset;
	[SerializeField] private float scoreCountLeftMovement;
	/// <summary>
	/// Set only by GameOverCorou. When it is true, LevelCleared skips saving and the victory panel.
	/// </summary>
	[HideInInspector] public bool gameOver;
	[HideInInspector] public bool gameOverPanelIsUp;
	/// <summary>
	/// Caps currentCombo in AddScore and AddCombo. Reaching it switches the combo text to the
	/// looping MaxComboAnim.
	/// </summary>
	[SerializeField] private float maxCombo;
	[SerializeField] private float comboTextAnimDuration;
	/// <summary>
	/// The display value of a perfect run. Star thresholds and the perfect checks compare against
	/// this range.
	/// </summary>
	private float maxScore = 1000000;

	//SCORE VISUALS
	[Header("Score Visuals")]
	[SerializeField] private GameObject scorePrefab;
	[SerializeField] private new Camera playerCamera;
	[SerializeField] private new Camera HUDCamera;
	[SerializeField] private Canvas HUDCanvas;
	/// <summary>
	/// travelDuration is how long a floating score orb lives, in unpaused seconds. travelSpeed is
	/// its base rise per frame, shaped by verticalForce.
	/// </summary>
	[SerializeField] private float travelDuration;
	[SerializeField] private float travelSpeed;
	[SerializeField] private AnimationCurve verticalForce;

	//LEVEL PROGRESSION PANEL
	[Header("Level Progression")]
	[SerializeField] private Text progressionTopSongLength;
	/// <summary>
	/// The progress arrow moves from progressionBot toward progressionTop as the song plays.
	/// </summary>
	[SerializeField] private RectTransform progressionTop;
	[SerializeField] private RectTransform progressionBot;
	[SerializeField] private RectTransform progressioArrowPanel;
	[SerializeField] private Image progressioBar;

	//LEVEL PROGRESSION STUFF
	Vector3 progresionDir;

	//COMBO
	bool maxScoreAnimPlaying;
	bool resetComboAnimPlaying;

	//SCORE COUNTING
	bool canAddScore;
	/// <summary>
	/// Counted once in MaxVirtualScoreCalc. Compared with totalKills and maxStreakReached to colour
	/// those statistics on the victory panel.
	/// </summary>
	int totalEnemies = 0;
	//Score the player can see, without (not real) combo modifier
	int eachEnemyScore = 100;
	/// <summary>
	/// The sum of 100 times the combo over all kills. It only becomes the shown score after scaling
	/// in currentScore.
	/// </summary>
	int currentVirtualScore = 0;
	//Score the player won't see
	float maxVirtualScore = 0f;
	//Delay
	float delayedScore = 0f;
	//Reach perfect
	int totalMisses = 0;
	/// <summary>
	/// These three counters feed only the victory panel statistics and the streak achievement.
	/// </summary>
	int totalKills = 0;
	int currentStreak = 0;
	int maxStreakReached = 0;
	//Combo
	int currentCombo;
	/// <summary>
	/// The highest combo reached this run, shown on the victory panel.
	/// </summary>
	int maxComboReached = 0;
	//Counter animation
	Quaternion initialComboTextRotation;
	//Avoid score anim overlap
	Coroutine addScoreAnimCorou;
	Coroutine addComboAnimCorou;
	Coroutine resetComboAnimCorou;

	//CHEATS
	[SerializeField] public bool cheatsEnable;

	//CALCS
	public float currentComboNormalized() {
		// Combo as a fraction of the cap, for example 5 / 25 = 0.2. The lowest value after Start
		// is 1 / maxCombo, because the combo never falls below 1.
		return (currentCombo / maxCombo);
	}
	private int currentScore() {
		// Display score is scaled so a run with every counted enemy killed at the highest possible
		// combo maps to exactly maxScore. Example: 2 enemies give maxVirtualScore 100*1 + 100*2 =
		// 300, so 200 virtual points show as 666666. A level with no counted enemies has
		// maxVirtualScore 0 and, with none to miss, scores maxScore.
		if (maxVirtualScore == 0f) { return (int)maxScore; }
		// The product is computed in double so that a large virtual score times 1,000,000 keeps
		// its precision before flooring.
		return (int)System.Math.Floor((double)currentVirtualScore * maxScore / maxVirtualScore);
	}

	//LEVEL START
	void Start() {
		// Must run before the tutorial branch below, which copies maxVirtualScore into
		// currentVirtualScore.
		MaxVirtualScoreCalc();
		SetupScoreStars();
		// Captured so the combo wobble and spin animations can restore the text's starting
		// rotation.
		initialComboTextRotation = comboText.transform.rotation;

		//Aprox level progression panel
		progresionDir = progressionTop.position - progressionBot.position;
		// The song length string from the level data is shown without formatting.
		progressionTopSongLength.text = GameManager.actualLevel.songDuration;
		// First call waits the 1 sec music delay to finish
		Invoke("RefreshLevelProgressPanel", 1f);
		// After 5 s this repeats every 0.1 s. The CancelInvoke in RefreshLevelProgressPanel stops
		// both this repetition and the one-off call.
		InvokeRepeating("RefreshLevelProgressPanel", 5f, 0.1f);

		//Particles
		switch (GameManager.actualLevel.difficulty) {
		// A difficulty not listed here keeps the renderer's current material.
		case LevelDifficulty._easy:
			comboParticlesRenderer.material = easyParticles;
			break;
		case LevelDifficulty._medium:
			comboParticlesRenderer.material = mediumParticles;
			break;
		case LevelDifficulty._hard:
			comboParticlesRenderer.material = hardParticles;
			break;
		}
		//Tutorials and level editor doesn't interfere in community and official levels score/combo stats
		if (GameManager.actualLevel.type == LevelType._tutorial_control ||
			GameManager.actualLevel.type == LevelType._tutorial_enemies ||
			GameManager.actualLevel.type == LevelType._levelEditor) {
			// Scoring is switched off, and the virtual score is set to its maximum so currentScore
			// reads maxScore. For example, maxVirtualScore 300 gives currentVirtualScore 300 and a
			// display of 1,000,000.
			scoreCountingAndComboPanel.SetActive(false);
			canAddScore = false;
			currentVirtualScore = Mathf.FloorToInt(maxVirtualScore);
		} else {
			scoreCountingAndComboPanel.SetActive(true);
			canAddScore = true;
		}

		//Level info panel
		gameOver = false;
		gameOverPanelIsUp = false;
		//Combo
		maxScoreAnimPlaying = false;
		resetComboAnimPlaying = false;
		//Score
		delayedCompletion.fillAmount = 0;
		currentCompletion.fillAmount = 0;
		// The combo starts at 1, so the first kill is worth 100 virtual points.
		currentCombo = 1;
		victoryPanel.SetActive(false);
		defeatPanel.SetActive(false);
		tutoClearPanel.SetActive(false);
		levelEditorClearPanel.SetActive(false);
	}
	/// <summary>
	/// Fraction of the clip played drives both the bar and the arrow. For example, 60 s into a 120
	/// s clip gives 0.5: a half-filled bar and the arrow at the midpoint. At 0.95 or more it snaps
	/// to full and stops repeating. Nothing happens while the source has no clip.
	/// </summary>
	private void RefreshLevelProgressPanel() {
		if (musicSource.clip != null) {
			float progress = musicSource.time / musicSource.clip.length;
			if (progress >= 0.95f) {
				CancelInvoke("RefreshLevelProgressPanel");
				progressioBar.fillAmount = 1f;
				progressioArrowPanel.position = progresionDir + progressionBot.position;
			} else {
				progressioBar.fillAmount = progress;
				progressioArrowPanel.position = progress * progresionDir + progressionBot.position;
			}
		}
	}
	//Destroyed enemies won't add score
	private void MaxVirtualScoreCalc() {
		// Each Vector2 in a pulse's list holds a 1-based enemy type in its second component. Only
		// types whose script has addScore set count toward totalEnemies.
		foreach (Pulse p in GameManager.actualLevel.pulseList) {
			foreach (Vector2 ppt in p.pptList) {
				int n = (int)ppt[1] - 1;
				if (n < enemiesSpawner.enemyTypes.Length && enemiesSpawner.enemyTypeScripts[n].addScore) {
					totalEnemies++;
				}
			}
		}
		//0-25 combo
		float mult = 1;
		// Assumes the i-th enemy is killed at combo i+1, capped at 25. For example, 30 enemies
		// give 100×(1+…+25) = 32,500 plus 5×2,500 = 12,500, for 45,000.
		for (int i = 0; i < totalEnemies; i++) {
			if (i <= 24) {
				mult = i + 1;
			} else {
				mult = 25;
			}
			maxVirtualScore = maxVirtualScore+(eachEnemyScore*mult);
		}
	}

	//SCORING
	public void AddScore(bool addToCombo, Transform enemy) {
		// While scoring is off (tutorials and the level editor), kills, streaks and score are not
		// counted at all.
		if (canAddScore) {
			totalKills++;
			currentStreak++;
			if (maxStreakReached < currentStreak) {
				maxStreakReached = currentStreak;
			}
			// Uses the combo before this kill raises it. A kill at combo 3 gives 300, and the
			// combo then becomes 4.
			int score = eachEnemyScore*currentCombo;
			currentVirtualScore += score;
			//aprox only for ui
			currentCompletion.fillAmount = (float)currentScore()/maxScore;
			AddScoreVisual(enemy, score);
			//Prevent spam
			if (addScoreAnimCorou != null) { StopCoroutine(addScoreAnimCorou); }
			// A restarted tween begins from the current delayedScore, so the counter continues
			// from where it was instead of jumping back.
			addScoreAnimCorou = StartCoroutine(AddScoreAnim());
			// A kill with addToCombo false still scores at the current combo but leaves the combo
			// unchanged.
			if (addToCombo && currentCombo < maxCombo) {
				AddCombo();
			}
		}
	}
	/// <summary>
	/// Projects the enemy's direction from the player camera onto the HUD canvas plane. The
	/// horizontal and vertical angles from forward become tangents times planeDistance times 10,
	/// signed by side. For example, an enemy 45° to the right with planeDistance 1 gives x = 1 ×
	/// tan 45° × 10 = 10.
	/// </summary>
	public void AddScoreVisual(Transform enemy, float score) {
		//Shoot and forget
		Vector3 camPos = playerCamera.transform.position;
		Vector3 enePos = enemy.position;
		Vector3 diff = enePos-camPos;
		float zPlane = HUDCanvas.planeDistance;
		float xTan;
		Vector3 xDir = new Vector3(diff.x, 0, diff.z);
		if (diff.x >= 0) {
			xTan = zPlane * Mathf.Tan(Vector3.Angle(Vector3.forward, xDir) * Mathf.Deg2Rad)*10f;
		} else {
			xTan = zPlane * Mathf.Tan(Vector3.Angle(Vector3.forward, xDir) * Mathf.Deg2Rad)*-10f;
		}
		float yTan;
		Vector3 yDir = new Vector3(0, diff.y, diff.z);
		if (diff.y >= 0f) {
			yTan = zPlane * Mathf.Tan(Vector3.Angle(Vector3.forward, yDir) * Mathf.Deg2Rad)*10f;
		} else {
			yTan = zPlane * Mathf.Tan(Vector3.Angle(Vector3.forward, yDir) * Mathf.Deg2Rad)*-10f;
		}
		Vector3 HudPos = new Vector3(xTan, yTan, zPlane);
		//Instantiate visual score
		GameObject newOrb = Instantiate(scorePrefab, Vector3.zero, Quaternion.identity, HUDCanvas.transform);
		RectTransform newOrbR = newOrb.GetComponent<RectTransform>();
		Text newOrbT = newOrb.GetComponentInChildren<Text>();
		newOrb.transform.position = HudPos;
		newOrbR.anchoredPosition = HudPos;
		// N0 adds group separators and drops decimals, so a kill worth 2500 reads as +2,500 in a
		// culture that uses commas.
		newOrbT.text = "+" + score.ToString("N0");
		StartCoroutine(AddScoreVisualCorou(newOrbR, travelDuration));
	}
	/// <summary>
	/// Raises the orb each unpaused frame by travelSpeed times the curve value at the normalized
	/// time. Paused frames do not advance the timer, so the lifetime counts only unpaused time.
	/// </summary>
	private IEnumerator AddScoreVisualCorou(RectTransform orb, float duration) {
		float counter = 0;
		while (counter < duration) {
			if (!PauseMenuManager.pause) {
				counter += Time.deltaTime;
				float newPos = orb.anchoredPosition.y + travelSpeed * verticalForce.Evaluate(counter/duration);
				orb.anchoredPosition = new Vector2(orb.anchoredPosition.x, newPos);
			}
			yield return null;
		}
		Destroy(orb.gameObject);
		yield return null;
	}

	/// <summary>
	/// Waits one frame, then moves delayedScore linearly from its current value to currentScore
	/// over scoreFillDuration, updating the bar, the counter and the star colours. On each frame
	/// only the highest tier the delayed value has passed gets lit. A value within 1 of maxScore
	/// lights the perfect label instead.
	/// </summary>
	private IEnumerator AddScoreAnim() {
		yield return null;
		float counter = 0;
		float dif = currentScore() - delayedScore;
		float initialDelayedScore = delayedScore;
		while (counter < scoreFillDuration) {
			counter += Time.deltaTime;
			delayedScore = initialDelayedScore + dif*counter/scoreFillDuration;
			delayedCompletion.fillAmount = (delayedScore)/(maxScore);
			//Color stars if needed
			if (delayedScore >= maxScore-1f) {
				reachPerfect.color = scoreStarsLit;
			} else {
				if (delayedScore >= Global.scoreStars3) {
					foreach (Image s in reach3Stars) {
						s.color = scoreStarsLit;
					}
				} else if (delayedScore >= Global.scoreStars2) {
					foreach (Image s in reach2Stars) {
						s.color = scoreStarsLit;
					}
				} else if (delayedScore >= Global.scoreStars1) {
					foreach (Image s in reach1Stars) {
						s.color = scoreStarsLit;
					}
				}
			}
			scoreCountText.text = Mathf.RoundToInt(delayedScore).ToString("N0");
			yield return null;
		}
		// Snaps to the exact final values so no fractional or rounded tween value stays on screen.
		delayedScore = currentScore();
		scoreCountText.text = currentScore().ToString("N0");
		delayedCompletion.fillAmount = currentCompletion.fillAmount;
		yield return null;
	}

	//COMBO
	public void AddCombo() {
		// Repeats the cap check from AddScore so that direct callers also cannot push the combo
		// past maxCombo.
		if (currentCombo < maxCombo) {
			if(OnComboAdded!=null){OnComboAdded();}
			currentCombo++;
			comboText.text = "x" + currentCombo;
			if (maxComboReached < currentCombo) {
				maxComboReached = currentCombo;
			}
			if (!comboParticles.isPlaying) {
				// A new seed is picked only while the system is idle, so each fresh burst looks
				// different.
				comboParticles.randomSeed = ((uint)(Random.Range(0, uint.MaxValue-1)));
			}
			comboParticles.Emit(30);
			if (addComboAnimCorou != null) { StopCoroutine(addComboAnimCorou); }
			// Reaching the cap starts the looping MaxComboAnim instead of the one-shot pop.
			// Clearing resetComboAnimPlaying ends a running reset animation at its next check.
			if (currentCombo != maxCombo) {
				addComboAnimCorou = StartCoroutine(AddComboAnim());
			} else {
				maxScoreAnimPlaying = true;
				resetComboAnimPlaying = false;
				StartCoroutine(MaxComboAnim());
			}
		}
	}
	/// <summary>
	/// Scales the text by the curve over comboTextAnimDuration. The final scale is the curve value
	/// at the last sampled time, not a forced 1.
	/// </summary>
	IEnumerator AddComboAnim() {
		float length = comboTextAnimDuration;
		float count = 0;
		while (count < length) {
			count += Time.deltaTime;
			comboText.transform.localScale = Vector3.one*comboTextAnim.Evaluate(count/length);
			yield return null;
		}
	}
	/// <summary>
	/// Loops until ResetCombo clears maxScoreAnimPlaying. The text wobbles ±7° and its scale swings
	/// between 1 and about 1.67, since (sin+1)/3+1 spans 1 to 4/3+1/3. One particle is emitted on
	/// frames where floor(count×10) is even, so in alternating 0.1 s windows, except while paused.
	/// </summary>
	IEnumerator MaxComboAnim() {
		float count = 0;
		while (maxScoreAnimPlaying) {
			count += Time.deltaTime;
			comboText.transform.rotation = Quaternion.Euler(new Vector3(
				initialComboTextRotation.eulerAngles.x,
				initialComboTextRotation.eulerAngles.y,
				initialComboTextRotation.eulerAngles.z + Mathf.Sin(count*4)*7));
			comboText.transform.localScale = Vector3.one*((Mathf.Sin(count*3)+1)/3+1);
			if (Mathf.FloorToInt(count*10)%2 == 0 && !PauseMenuManager.pause) {
				comboParticles.Emit(1);
			}
			yield return null;
		}
		comboText.transform.rotation = initialComboTextRotation;
		comboText.transform.localScale = Vector3.one;
	}
	/// <summary>
	/// A miss takes 5 off the combo with a floor of 1, for example 7 becomes 2 and 4 becomes 1. It
	/// also breaks the streak and counts a miss.
	/// </summary>
	public void ResetCombo() {
		if (OnComboReset != null) {OnComboReset();}
		totalMisses++;
		currentStreak = 0;
		currentCombo = currentCombo-5;
		if (currentCombo < 1) {
			currentCombo = 1;
		}
		// Clearing the flag ends the max-combo loop at its next check; a running reset animation
		// is stopped before the new one starts.
		maxScoreAnimPlaying = false;
		resetComboAnimPlaying = false;
		if (resetComboAnimCorou != null) { StopCoroutine(resetComboAnimCorou); }
		resetComboAnimPlaying = true;
		resetComboAnimCorou = StartCoroutine(ResetComboAnim());
	}
	/// <summary>
	/// Runs in two phases: the text shrinks to zero over 0.4 s, the label changes, then the text
	/// spins 360° while growing back over 0.3 s.
	/// </summary>
	IEnumerator ResetComboAnim() {
		//Scale out
		float count = 0;
		float length = 0.4f;
		// Each phase also ends early if reaching maxCombo has cleared the flag.
		while (count < length && resetComboAnimPlaying) {
			count += Time.deltaTime;
			comboText.transform.localScale = Vector3.one*((length-count)/length);
			yield return null;
		}
		// The label changes only while the text is shrunk, so the new combo value appears during
		// the spin.
		comboText.text = "x " + currentCombo;
		//spin scale in
		count = 0;
		length = 0.3f;
		while (count < length && resetComboAnimPlaying) {
			count += Time.deltaTime;
			comboText.transform.rotation = Quaternion.Euler(new Vector3(
				initialComboTextRotation.eulerAngles.x,
				initialComboTextRotation.eulerAngles.y,
				initialComboTextRotation.eulerAngles.z + count*360/length));
			comboText.transform.localScale = Vector3.one*count/length;
			yield return null;
		}
		// Resets the transform even when a phase ended early, so a cut-short animation leaves the
		// text at its normal rotation and scale.
		comboText.transform.rotation = initialComboTextRotation;
		comboText.transform.localScale = Vector3.one;
		resetComboAnimPlaying = false;
	}

	//VICTORY AND FAIL
	private Vector3 CompletionPos(float score) {
		Vector3 xYDiference = completionTop.position - completionBot.position;
		return (score/maxScore)*xYDiference + completionBot.position;
	}
	private void SetupScoreStars() {
		foreach (Image s in reach3Stars) {
			s.color = scoreStarsUnlit;
		}
		foreach (Image s in reach2Stars) {
			s.color = scoreStarsUnlit;
		}
		foreach (Image s in reach1Stars) {
			s.color = scoreStarsUnlit;
		}
		// Each marker sits where its threshold falls along the completion bar.
		stars3.position = CompletionPos(Global.scoreStars3);
		stars2.position = CompletionPos(Global.scoreStars2);
		stars1.position = CompletionPos(Global.scoreStars1);
	}

	// CHEATS
	void Update() {
		//EDITOR
		if (Application.isEditor && cheatsEnable) {
			//1
			if (Input.GetKeyDown(KeyCode.F1)) {
				// Editor-only test keys. Setting maxVirtualScore to 1,000,000 makes the displayed
				// score equal the virtual one, for example 500,000. The keys then remove the
				// enemies and clear the level at once.
				maxVirtualScore = 1000000f;
				currentVirtualScore = 500000;
				enemiesSpawner.UnsuscribeAndKillAll();
				PublicLevelCleared(0f);
			}
			if (Input.GetKeyDown(KeyCode.F2)) {
				maxVirtualScore = 1000000f;
				currentVirtualScore = 750000;
				enemiesSpawner.UnsuscribeAndKillAll();
				PublicLevelCleared(0f);
			}
			if (Input.GetKeyDown(KeyCode.F3)) {
				maxVirtualScore = 1000000f;
				currentVirtualScore = 900000;
				enemiesSpawner.UnsuscribeAndKillAll();
				PublicLevelCleared(0f);
			}
			if (Input.GetKeyDown(KeyCode.F4)) {
				maxVirtualScore = 1000000f;
				currentVirtualScore = 1000000;
				enemiesSpawner.UnsuscribeAndKillAll();
				PublicLevelCleared(0f);
			}
		//BUILD
		} else if (!Application.isEditor && cheatsEnable) {
			//1 + Alt
			if (Input.GetKeyDown(KeyCode.Alpha1)) {
				// Outside the editor the same four presets need Alt held with the number keys.
				if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
					maxVirtualScore = 1000000f;
					currentVirtualScore = 500000;
					enemiesSpawner.UnsuscribeAndKillAll();
					PublicLevelCleared(0f);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha2)) {
				if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
					maxVirtualScore = 1000000f;
					currentVirtualScore = 750000;
					enemiesSpawner.UnsuscribeAndKillAll();
					PublicLevelCleared(0f);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha3)) {
				if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
					maxVirtualScore = 1000000f;
					currentVirtualScore = 900000;
					enemiesSpawner.UnsuscribeAndKillAll();
					PublicLevelCleared(0f);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha4)) {
				if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
					maxVirtualScore = 1000000f;
					currentVirtualScore = 1000000;
					enemiesSpawner.UnsuscribeAndKillAll();
					PublicLevelCleared(0f);
				}
			}
		}
		//INPUT MANAGEMENT FOR PUSH/KEYBOARD NAVIGATION
		if (defeatPanel.activeSelf || victoryPanel.activeSelf
			|| tutoClearPanel.activeSelf || levelEditorClearPanel.activeSelf
			|| PauseMenuManager.pause)
		{
			// While any end panel or the pause menu is showing and directional input arrives with
			// nothing selected, this selects the highest interactable, navigable Selectable found
			// among active objects.
			if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0) {
				//Select new
				if (EventSystem.current.currentSelectedGameObject == null) {
					Selectable[] sArray = FindObjectsOfType<Selectable>();
					GameObject go = null;
					float height = float.MinValue;
					foreach (Selectable s in sArray) {
						if (s.interactable) {
							if (s.navigation.mode != UnityEngine.UI.Navigation.Mode.None) {
								if (s.transform.position.y > height) {
									go = s.gameObject;
									height = go.transform.position.y;
								}
							}
						}
					}
					if (go != null) {
						EventSystem.current.SetSelectedGameObject(go);
						//Push focus delay
						Navigation prevNav = go.GetComponent<Selectable>().navigation;
						Navigation freeNav = new Navigation();
						freeNav.mode = UnityEngine.UI.Navigation.Mode.None;
						go.GetComponent<Selectable>().navigation = freeNav;
						StartCoroutine(ResetNavigation(go.GetComponent<Selectable>(), prevNav));
					}
				}
			}
		}
	}
	//To simulate push and free selectables
	IEnumerator ResetNavigation(Selectable sel, Navigation nav) {
		// Uses real time so the restore still happens when the pause menu has stopped time.
		yield return new WaitForSecondsRealtime(0.1f);
		sel.navigation = nav;
	}

	// GAME OVER AND LEVEL END
	public void PublicLevelCleared(float delay) {
		// Marks the game over at once but shows the result only after the delay, through Invoke,
		// which counts scaled time.
		Debug.Log("ScoreManager Level Cleared");
		GameManager.gameIsOver = true;
		// Makes sure the display score can never exceed maxScore.
		if (currentVirtualScore > maxVirtualScore) {
			maxVirtualScore = currentVirtualScore;
			Debug.LogWarning("maxVirtualScore > currentVirtualScore");
		}
		Invoke("LevelCleared", delay);
	}
	/// <summary>
	/// When GameOver already ran, gameOver is true, so only the cursor and pause settings change
	/// here.
	/// </summary>
	private void LevelCleared() {
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		GameManager.gameIsOverPanelIsActive = true;
		pauseManager.canPause = false;
		if (!gameOver) {
			//Level list
			if(OnLevelEnd!=null){OnLevelEnd();}
			//music
			metronome.Stop();
			//Stars victory
			if (currentScore() >= Global.scoreStars1 && SteamManager.Initialized && SteamAPI.Init()) {
				string hash = GameManager.actualLevel.hash;
				int newStars = 0;
				bool alreadyClearedLevel = false;
				bool alreadyWon = false;
				// Community and official levels keep separate best-score tables keyed by the level
				// hash.
				if (GameManager.actualLevel.type == LevelType._community) {
					if (Global.currentSaveData.comHashTable.ContainsKey(hash)) {
						Debug.Log("Known community level : " + GameManager.actualLevel.fileName 
						 + '\n' + " with Hash: " + hash);
						int currentBest = (int)Global.currentSaveData.comHashTable[hash];
						if (currentScore() > currentBest) {
							// Only the star difference is awarded. For example, a 1-star best
							// improved to 3 stars gives 2 new stars.
							newStars = PointsToStars(currentScore()) - PointsToStars(currentBest);
							Global.currentSaveData.comHashTable[hash] = currentScore();
							victoryBest.text = 
								"<size=10>"+LocalizationManager.instance.GetLocalizedValue("victory_best_score")+":\n</size>" + currentScore().ToString("N0");
						} else {
							victoryBest.text = 
								"<size=10>"+LocalizationManager.instance.GetLocalizedValue("victory_best_score")+":\n</size>" + currentBest.ToString("N0");
						}
					} else {
						Debug.Log("New community level with Name: " + GameManager.actualLevel.fileName 
						+ '\n' + " and Hash: " + hash);
						Global.currentSaveData.comHashTable.Add(hash, currentScore());
						victoryBest.text = 
								"<size=10>"+LocalizationManager.instance.GetLocalizedValue("victory_best_score")+":\n</size>" + currentScore().ToString("N0");
						newStars = PointsToStars(currentScore());
					}
				} else if (GameManager.actualLevel.type == LevelType._official) {
					if (Global.currentSaveData.ofiHashTable.ContainsKey(hash)) {
						Debug.Log("Known official level : " + GameManager.actualLevel.fileName 
						 + '\n' + " with Hash: " + hash);
						int currentBest = (int)Global.currentSaveData.ofiHashTable[hash];
						// Both flags come from the previous best, so a first clear or a first
						// perfect is counted only once per level.
						if (currentBest >= Global.scoreStars1) { alreadyClearedLevel = true; }
						if (currentBest == maxScore) { alreadyWon = true; }
						if (currentScore() > currentBest) {
							newStars = PointsToStars(currentScore()) - PointsToStars(currentBest);
							Global.currentSaveData.ofiHashTable[hash] = currentScore();
							victoryBest.text = 
								"<size=10>"+LocalizationManager.instance.GetLocalizedValue("victory_best_score")+":\n</size>" + currentScore().ToString("N0");
						} else {
							victoryBest.text = 
								"<size=10>"+LocalizationManager.instance.GetLocalizedValue("victory_best_score")+":\n</size>" + currentBest.ToString("N0");
						}
					} else {
						Debug.Log("New official level with Name: " + GameManager.actualLevel.fileName 
						+ '\n' + " and Hash: " + hash);
						Global.currentSaveData.ofiHashTable.Add(hash, currentScore());
						victoryBest.text = 
								"<size=10>"+LocalizationManager.instance.GetLocalizedValue("victory_best_score")+":\n</size>" + currentScore().ToString("N0");
						newStars = PointsToStars(currentScore());
					}
					//Save data
					if (newStars > 0) {
						Global.currentSaveData.stars += newStars;
						System.Nullable<int> s = SteamStats.Instance.GetStat(SteamEnumStats.API_stars);
						if (s != null) {
							SteamStats.Instance.SetStat(SteamEnumStats.API_stars, s.Value + newStars);
						}
					}
					// A perfect is counted only when the display score equals maxScore and this
					// level had no perfect before.
					if (!alreadyWon && currentScore() == maxScore) {
						Global.currentSaveData.perfects++;
						System.Nullable<int> p = SteamStats.Instance.GetStat(SteamEnumStats.API_perfects);
						if (p != null) {
							SteamStats.Instance.SetStat(SteamEnumStats.API_perfects, p.Value + 1);
						}
						if (GameManager.actualLevel.difficulty == LevelDifficulty._medium) {
							SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_reaching);
						}
						if (GameManager.actualLevel.difficulty == LevelDifficulty._hard) {
							SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_ascension);
						}
					}
					// The first clear of an official level adds to both the overall and the
					// per-difficulty clear counts, locally and in Steam.
					if (!alreadyClearedLevel) {
						Global.currentSaveData.clearedTotal++;
						System.Nullable<int> c = SteamStats.Instance.GetStat(SteamEnumStats.API_clears);
						if (c != null) {
							SteamStats.Instance.SetStat(SteamEnumStats.API_clears, c.Value + 1);
						}
						SteamEnumStats? steamStat = null;
						switch (GameManager.actualLevel.difficulty) {
							case LevelDifficulty._easy:
								Global.currentSaveData.clearedEasy++;
								steamStat = SteamEnumStats.API_easy_clears;
								break;
							case LevelDifficulty._medium:
								Global.currentSaveData.clearedMedium++;
								steamStat = SteamEnumStats.API_medium_clears;
								break;
							case LevelDifficulty._hard:
								Global.currentSaveData.clearedHard++;
								steamStat = SteamEnumStats.API_hard_clears;
								break;
						}
						if (steamStat != null) {
							SteamEnumStats ss = steamStat.Value;
							System.Nullable<int> cls = SteamStats.Instance.GetStat(ss);
							if (cls != null) {
								SteamStats.Instance.SetStat(ss, cls.Value + 1);
							}
						}
					}
				} else {
					Debug.Log("Non community or official level");
					// Levels of any other type show no stored best.
					victoryBest.text = "???";
					newStars = 3;
				}
				// Turns commas into dots, for example "1,000,000" becomes "1.000.000". This also
				// affects any comma in the localized label.
				victoryBest.text = victoryBest.text.Replace(',', '.');
				//Achievement setup
				SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_warming);
				// A streak of 400 or more unlocks this achievement.
				if (maxStreakReached >= 400) {
					SteamStats.Instance.SetAchv(SteamEnumAchv.API_achv_destroyer);
				}
				// Saves only if the Steam sync has finished, so the save is not written before the
				// synced data is in place.
				if (SteamSync.syncEnded) {
					SaveLoad.Save(Global.currentSaveData, Global.saveFilePath);
				}
			}
			//Tutorial
			if (GameManager.actualLevel.type == LevelType._tutorial_control) {
				tutoClearTitle.text = tutoControlTitle;
				tutoClearPanel.SetActive(true);
			} else if (GameManager.actualLevel.type == LevelType._tutorial_enemies) {
				tutoClearTitle.text = tutoEnemiesTitle;
				tutoClearPanel.SetActive(true);
			//Level editor
			} else if (GameManager.actualLevel.type == LevelType._levelEditor) {
				levelEditorClearPanel.SetActive(true);
			//General
			} else {
				//Update victory screen
				foreach (Image s in victoryStars) {
					s.color = scoreStarsUnlit;
				}
				if (currentScore() >= Global.scoreStars1) { victoryStars[0].GetComponent<StarAnimEvents>().lit = true; }
				if (currentScore() >= Global.scoreStars2) { victoryStars[1].GetComponent<StarAnimEvents>().lit = true; }
				if (currentScore() >= Global.scoreStars3) { victoryStars[2].GetComponent<StarAnimEvents>().lit = true; }
				// Below one star, the victory panel shows its failed version with a red score.
				if (currentScore() < Global.scoreStars1) {//Show gameover version of victory panel
					victoryScore.text = currentScore().ToString("N0");
					victoryScore.color = Color.red;
					victoryMode_Cleared.SetActive(false);
					victoryMode_Failed.SetActive(true);
				} else {//Show gameover cleared version of victory panel
					victoryScore.text = currentScore().ToString("N0");
					victoryScore.color = Color.white;
					victoryMode_Cleared.SetActive(true);
					victoryMode_Failed.SetActive(false);
				}
				//Title author
				victoryTitleAuthor.text = GameManager.actualLevel.title + " - " + GameManager.actualLevel.author;
				//Song artist
				victorySongArtist.text = GameManager.actualLevel.songName + " - " + GameManager.actualLevel.songArtist;
				//Difficulty
				if (GameManager.actualLevel.difficulty == LevelDifficulty._easy) {
					victoryDifficulty.text = "<size=10>"+LocalizationManager.instance.GetLocalizedValue("difficulty")+"</size>\n"+LocalizationManager.instance.GetLocalizedValue("difficulty_easy");
				} else if (GameManager.actualLevel.difficulty == LevelDifficulty._medium) {
					victoryDifficulty.text = "<size=10>"+LocalizationManager.instance.GetLocalizedValue("difficulty")+"</size>\n"+LocalizationManager.instance.GetLocalizedValue("difficulty_medium");
				} else if (GameManager.actualLevel.difficulty == LevelDifficulty._hard) {
					victoryDifficulty.text = "<size=10>"+LocalizationManager.instance.GetLocalizedValue("difficulty")+"</size>\n"+LocalizationManager.instance.GetLocalizedValue("difficulty_hard");
				}
				//Reach perfect
				victoryStats_Kills.text = "x" + totalKills;
				victoryStats_Misses.text = "x" + totalMisses;
				victoryStats_Streak.text = "x" + maxStreakReached;
				victoryStats_Combo.text = "x" + maxComboReached;
				//Dye reach perfect
				if (currentScore() == maxScore) { victoryScore.color = scoreStarsLit; }
				if (totalKills == totalEnemies) { victoryStats_Kills.color = scoreStarsLit; }
				if (totalMisses == 0) { victoryStats_Misses.color = scoreStarsLit; }
				if (maxStreakReached == totalEnemies) { victoryStats_Streak.color = scoreStarsLit; }
				if (maxComboReached == 25) { victoryStats_Combo.color = scoreStarsLit; }

				victoryPanel.SetActive(true);
				StartCoroutine(StarsAnimation());
			}
			
		}
	}
	/// <summary>
	/// Maps a display score to 0 to 3 stars using the thresholds in Global, checking the highest
	/// first.
	/// </summary>
	public static int PointsToStars(int score) {
		if (score >= Global.scoreStars3) { return 3; }
		else if (score >= Global.scoreStars2) { return 2; }
		else if (score >= Global.scoreStars1) { return 1; }
		else { return 0; }
	}
	/// <summary>
	/// Reveals each earned star 0.5 s apart in scaled time, with its own sound.
	/// </summary>
	IEnumerator StarsAnimation() {
		yield return new WaitForSeconds(0.5f);
		if (victoryStars[0].GetComponent<StarAnimEvents>().lit) {
			victoryStars[0].color = scoreStarsLit;
			victoryStars[0].GetComponent<Animator>().SetTrigger("enter");
			sfx.StarSound1();
		}
		yield return new WaitForSeconds(0.5f);
		if (victoryStars[1].GetComponent<StarAnimEvents>().lit) {
			victoryStars[1].color = scoreStarsLit;
			victoryStars[1].GetComponent<Animator>().SetTrigger("enter");
			sfx.StarSound2();
		}
		yield return new WaitForSeconds(0.5f);
		if (victoryStars[2].GetComponent<StarAnimEvents>().lit) {
			victoryStars[2].color = scoreStarsLit;
			victoryStars[2].GetComponent<Animator>().SetTrigger("enter");
			sfx.StarSound3();
		}
	}
	//GameOver
	public void GameOver(float delay) {
		// The delay is waited in real time inside GameOverCorou.
		StartCoroutine(GameOverCorou(delay));
	}
	IEnumerator GameOverCorou(float delay) {
		Debug.Log("GameOver started");
		pauseManager.canPause = false;
		GameManager.gameIsOver = true;
		// Set before the wait, so a LevelCleared that runs during the delay skips the victory
		// handling.
		gameOver = true;
		yield return new WaitForSecondsRealtime(delay);
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		gameOverPanelIsUp = true;
		defeatTitleAuthor.text = GameManager.actualLevel.title + " - " + GameManager.actualLevel.author;
		defeatSongArtist.text = GameManager.actualLevel.songName + " - " + GameManager.actualLevel.songArtist;
		//Gameover activation
		if (GameManager.actualLevel.type == LevelType._levelEditor) {
			// The level editor uses its clear panel for defeat as well.
			levelEditorClearPanel.SetActive(true);
		} else {
			defeatPanel.SetActive(true);
		}
		GameManager.gameIsOverPanelIsActive = true;
		if(OnLevelEnd!=null){OnLevelEnd();}
	}
	
	//Gameover panel buttons
	public void MainMenuButton() {
		// Each button raises OnLevelEnd before changing scene, so the event may fire more than
		// once in a level that already ended.
		if(OnLevelEnd!=null){OnLevelEnd();}
		TransitionManager.Instance.Transition("MainMenu");
	}
	public void LevelEditorButton() {
		if(OnLevelEnd!=null){OnLevelEnd();}
		TransitionManager.Instance.Transition("LevelEditor");
	}
	public void RetryButton() {
		if(OnLevelEnd!=null){OnLevelEnd();}
		TransitionManager.Instance.Transition("GameScene");
	}
}

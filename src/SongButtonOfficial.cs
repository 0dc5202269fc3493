/*
 * Official song button that unlocks once the saved star total reaches starsToUnlock. When unlocked
 * it imports its level, tags it with the chosen type, and lights one to three star images from the
 * saved points for that level's hash.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongButtonOfficial : SongButton {

	[Header ("References")]
	public GameObject lockedPanel;
	public GameObject unlockedPanel;
	public Color starLit;
	public Color starUnlit;

	[Header ("Level")]
	public LevelType type;
	public TextAsset levelTxt;
	public AudioClip song;

	[HideInInspector]
	public Level level;

	[Header ("Variables")]
	public int starsToUnlock;

	[HideInInspector]
	public bool unlocked;

	public void DependencyCheck () {
		if (Global.currentSaveData.stars >= starsToUnlock) {
			unlocked = true;
		} else {
			unlocked = false;
		}

		if (unlocked) {
			unlockedPanel.SetActive (true);
			lockedPanel.SetActive (false);

            level = LevelLogic.ImportLevel(levelTxt.name, levelTxt);
			level.type = type;

			// With no saved entry, the star colours are left as they are. A star count outside 1
			// to 3 leaves all three unlit. The stars array needs at least three images.
			if (Global.currentSaveData.ofiHashTable.Contains(level.hash)) {
				int stars = ScoreManager.PointsToStars ((int) Global.currentSaveData.ofiHashTable[level.hash]);
				if (stars == 1) {
					this.stars [0].color = starLit;
					this.stars [1].color = starUnlit;
					this.stars [2].color = starUnlit;
				} else if (stars == 2) {
					this.stars [0].color = starLit;
					this.stars [1].color = starLit;
					this.stars [2].color = starUnlit;
				} else if (stars == 3) {
					this.stars [0].color = starLit;
					this.stars [1].color = starLit;
					this.stars [2].color = starLit;
				} else {
					this.stars [0].color = starUnlit;
					this.stars [1].color = starUnlit;
					this.stars [2].color = starUnlit;
				}
			}
		} else {
			unlockedPanel.SetActive (false);
			lockedPanel.SetActive (true);
		}
	}
}

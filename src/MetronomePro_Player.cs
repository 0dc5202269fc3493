using UnityEngine;

public class MetronomePro_Player: MonoBehaviour {
	[Header("Variables")]
	public bool active;
	bool playing;
	
	[Space(5)]
	public AudioSource songAudioSource;

	[Header("Song Data")]
	public AudioClip songClip;

	private void Start(){}

	/// <summary>
	/// The playing guard makes repeated calls do nothing while the song runs. resetIntervals is
	/// passed straight to the metronome's Play.
	/// </summary>
	public void PlaySong(bool resetIntervals){
		if(!playing){
			// if the song clip is null add the song clip to the audio source
			if (!songAudioSource.clip){
				songAudioSource.clip = songClip;
			}
			// play song
			songAudioSource.Play();
			// play metronome
			if (resetIntervals){
				FindObjectOfType<MetronomePro>().Play(true);
			}else{
				FindObjectOfType<MetronomePro>().Play(false);
			}
			// set playing status
			playing = true;
			active = true;
		}
	}

	public void PauseSong(){
		if(playing){
			// pause song
			active = false;
			playing = false;
			songAudioSource.Pause();
			// pause metronome
			FindObjectOfType<MetronomePro>().Pause();
		}
	}

	public void StopSong(){
		// Runs whether or not the song is playing and rewinds to 0, so NextSong and PreviousSong
		// both just stop the song at its start.
		StopAllCoroutines();
		// stop song
		active = false;
		playing = false;
		songAudioSource.Stop();
		songAudioSource.time = 0;
		// stop metronome
		FindObjectOfType<MetronomePro>().Stop();
	}

	public void NextSong(){
		StopSong();
	}

    public void PreviousSong(){
		StopSong();
	}
}

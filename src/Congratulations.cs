/*
 * Subscribes to the static Level events on awake and, when a level raises OnCongrats with its
 * congrats flag set, plays the areaAnimator state named for that level's train; the start and
 * score handlers do nothing.
 */
using UnityEngine;

public class Congratulations : Singleton<Congratulations>
{
	public Animator areaAnimator;
	public string kokoAnimation = "Koko";
	public string brewsterAnimation = "Brewster";
	public string wilsonAnimation = "Wilson";

	protected override void OnAwakeCallback() {
		Level.OnStart += OnStartLevel;
		Level.OnCongrats += OnCongratsLevel;
		Level.OnScore += OnScoreLevel;
	}

	public void OnStartLevel(Level level) {
	}
	
	public void OnCongratsLevel(Level level) {
		if (level.congrats)
		{
			// A train value other than these three plays no animation.
			switch (level.train)
			{
				case Level.Train.Brewster:
					areaAnimator.Play(brewsterAnimation);
					break;
				case Level.Train.Koko:
					areaAnimator.Play(kokoAnimation);
					break;
				case Level.Train.Wilson:
					areaAnimator.Play(wilsonAnimation);
					break;
			}
		}
	}
	
	public void OnScoreLevel(Level level) {

	}
}

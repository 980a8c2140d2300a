/*
 * Score text effect: set score, call Play, and receive AnimationEndEvent typed to pass an
 * IScoreTextEffect.
 */
using System;

namespace QuameVio.BubbleShooter {
	public interface IScoreTextEffect {
		event Action<IScoreTextEffect> AnimationEndEvent;
		int score { get; set; }
		void Play();
	}
}

/*
 * Plays a board character's win animation and win sound from a PlayMaker state, then finishes the
 * state at once. OnEnter calls PlayWinAnimation, which gets both assets through GetAnimAndAudio.
 * That lookup only succeeds when the shooter is a LannodexBubbleShooter whose board is a
 * MivilinBoard. Each missing asset is logged and skipped on its own, so one can play without the
 * other.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex {
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterAnimSuperMivilinWin : BubbleShooterAction {
        public override void OnEnter() {
            base.OnEnter();

            PlayWinAnimation();

            // Finish runs as soon as the animation and sound have been started, so the state
            // machine moves on without waiting for either to end.
            base.Finish();
        }

        private void PlayWinAnimation() {
            BaseNpcAnimationController animationController;
            AudioClip soundEffect;
            GetAnimAndAudio(out animationController, out soundEffect);

            if (animationController == null) {
                LogIt.Error("BubbleShooterAnimSuperMivilinWin", "null anim on level");
            } else {
                animationController.Win();
            }

            if (soundEffect == null) {
                LogIt.Error("BubbleShooterAnimSuperMivilinWin", "null audio on level");
            } else {
                AudioManager.instance.PlaySoundEffect(soundEffect);
            }
        }

        private void GetAnimAndAudio(out BaseNpcAnimationController controller, out AudioClip audio) {
            // Both outputs start null, so a failed cast at either level leaves them empty for the
            // caller's null checks.
            controller = null;
            audio = null;

            LannodexBubbleShooter bubbleShooter = this.bubbleShooter as LannodexBubbleShooter;
            if (bubbleShooter != null) {
                MivilinBoard sBoard = bubbleShooter.board as MivilinBoard;
                if (sBoard != null) {
                    controller = sBoard.mivilinAnim;
                    audio = sBoard.mivilinSfxWin;
                } else {
                    Debug.Log("Could not find sBoard");
                }
            } else {
                Debug.Log("Could not find mivilinShooter.");
            }
        }
    }
}

/*
 * Runs the reward sequence for a mivilin unlocked by a mission. The progress bar is shown and
 * filled, and its completion callback opens MivilinUnlockPopup for the NPC id chosen by
 * GetUnlockedMivilinId; the popup reports its NPC model through NpcLoadedEvent. When the popup
 * closes, the model is moved under the placemat, tweened onto it and destroyed. The NPC is then
 * appended to the placemat model, a notification is sent, and the action finishes half a second
 * later. The id is resolved twice, for the popup and for the award, from the same saved data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class TapMysteryMivilinAction : CollectionAction
    {
        public bool m_forceToUnlockMivilin; //test tools to force unlock mivilin instead of based on playerdata
        public string m_forcedMivilinId;
        public bool m_instantUnlock;

        public Vector3 targetViewportPosition
        {
            get
            {
                return new Vector3(0.5f, 0.8f, 0.0f);
            }
        }

        /// <summary>
        /// Set by HandleNpcLoadedEvent; if still null when the popup closes, the tween is skipped
        /// and the NPC is awarded at once.
        /// </summary>
        private CollectNpcAnimController m_mivilinAnim;
        private ScrollRect.MovementType m_originalMovementType;
        private ScrollRect m_cardScrollRect;
        private MivilinUnlockPopup m_mivilinUnlockPopup;
        private MissionInfo m_missionInfo;

        public override void OnEnter()
        {
            base.OnEnter();

            if(m_instantUnlock)
            {
                HandleProgressbarCompletedEvent();
                return;
            }

            // Prepare progress bar for tween by destroying star particles.
            hud.mainMissionHud.ShowMission(missionService.GetCurrentMissionInfo());
            // The bar calls HandleProgressbarCompletedEvent when its fill ends, and that opens the
            // popup.
            hud.mainMissionHud.UpdateProgressBar(false, HandleProgressbarCompletedEvent);

            // For this one fixed forced id, the popup is also opened right away, without waiting
            // for the bar.
            if (m_forcedMivilinId == "Smurfette")
            {
                HandleProgressbarCompletedEvent();
            }
        }

        private void HandleProgressbarCompletedEvent()
        {
            string gottenNpcId = GetUnlockedMivilinId();

            m_mivilinUnlockPopup = popupService.GetPopup<MivilinUnlockPopup>("MivilinUnlockPopup");
            m_mivilinUnlockPopup.CloseEvent += HandleCloseEvent;
            m_mivilinUnlockPopup.InitializePopup(gottenNpcId);
            m_mivilinUnlockPopup.SetOriginPoint(hud.mainMissionHud.mivilinUnlockOriginTransform);
            m_mivilinUnlockPopup.NpcLoadedEvent += HandleNpcLoadedEvent;

            popupService.OpenPopup(m_mivilinUnlockPopup);
        }

        /// <summary>
        /// Clears the pending NPC only for a forced unlock whose id matches it; the change is not
        /// saved here.
        /// </summary>
        public override void OnExit()
        {
            // Securing that we clean the missionNpcNotYetAwarded data after forcing a new npc to be unlocked
            // to avoid edge cases in the future
            // This should not really happen. Just being careful while testing.
            if (m_forceToUnlockMivilin)
            {
                if (!string.IsNullOrEmpty(m_forcedMivilinId) && m_forcedMivilinId == saveService.playerData.missionNpcNotYetAwarded)
                {
                    saveService.playerData.missionNpcNotYetAwarded = null;
                }
            }

            base.OnExit();
        }

        /// <summary>
        /// Picks the id in priority order: the forced id when forcing is on, else the saved
        /// missionNpcNotYetAwarded, else the current mission's unlocksMivilinId, else null.
        /// Example: with forcing off and missionNpcNotYetAwarded "A" it returns "A"; with that
        /// empty and the current mission unlocking "B", it logs an error and returns "B".
        /// </summary>
        private string GetUnlockedMivilinId()
        {
            if (m_forceToUnlockMivilin)
            {
                if (string.IsNullOrEmpty(m_forcedMivilinId))
                {
                    LogIt.Error("TapMysteryMivilinAction", "You have selected to force unlock a mivilin but the mivilin ID is invalid or empty. Please enter a correct ID");
                    return null;
                }
                if(m_forcedMivilinId != saveService.playerData.missionNpcNotYetAwarded)
                {
                    LogIt.Error("TapMysteryMivilinAction", "Why are we force unlocking an npc that is not missionNpcNotYetAwarded, m_forcedMivilinId: " 
                        + m_forcedMivilinId + ", missionNpcNotYetAwarded: " + saveService.playerData.missionNpcNotYetAwarded);
                }

                return m_forcedMivilinId;
            }
            else
            {
                //We are using a new separate missionNpcNotYetAwarded since it applies to all missions to simplify edge cases
                if (!String.IsNullOrEmpty(saveService.playerData.missionNpcNotYetAwarded))
                {
                    return saveService.playerData.missionNpcNotYetAwarded;
                }
                else
                {
                    LogIt.Error("TapMysteryMivilinAction", "How are we trying to unlock an npc after both the force and missionNpcNotYetAwarded?");

                    if (missionService == null) { LogIt.Error("TapMysteryMivilinAction", "null missionService"); return null; }
                    MissionInfo currentMission = missionService.GetCurrentMissionInfo();
                    if (currentMission == null) { LogIt.Error("TapMysteryMivilinAction", "null currentMission"); return null; }
                    string unlockedNpcId = currentMission.unlocksMivilinId;
                    if (String.IsNullOrEmpty(unlockedNpcId)) { LogIt.Error("TapMysteryMivilinAction", "null or empty unlockedNpcId"); return null; }
                    return unlockedNpcId;
                }
            }
        }

        private void HandleNpcLoadedEvent(CollectNpcAnimController animController)
        {
            m_mivilinUnlockPopup.NpcLoadedEvent -= HandleNpcLoadedEvent;
            m_mivilinAnim = animController;
        }

        private void HandleCloseEvent()
        {
            if (m_mivilinAnim != null)
            {
                // Reparenting keeps the model alive after the popup closes and makes its local
                // position relative to the placemat, so the tween's end point at local zero is the
                // placemat's origin.
                m_mivilinAnim.transform.SetParent(placematPresenter.transform);
            }

            m_mivilinUnlockPopup.CloseEvent -= HandleCloseEvent;
            popupService.ClosePopup(m_mivilinUnlockPopup);
            m_mivilinUnlockPopup = null;

            // Sets the allowed inputs to NONE before the tween and award steps start.
            InputLocker.allowedInputs = InputLocker.Inputs.NONE;

            StartCoroutine(TweenAnimToPlacemat());
        }

        /// <summary>
        /// Over 1.25 seconds the model moves linearly to the placemat origin, keeping its own z.
        /// Its scale rises to 1.57 times the start in the first third, then falls to 0.57 times.
        /// Example with a start scale of 1: about 1.57 at 0.417 s and 0.57 at 1.25 s.
        /// </summary>
        private IEnumerator TweenAnimToPlacemat()
        {
            if (m_mivilinAnim == null)
            {
                AwardUnlockedMivilin();
                Finish();
                yield break;
            }

            float elapsedTime = 0f;
            float totalTime = 1.25f;
            Vector3 startPosition = m_mivilinAnim.transform.localPosition;
            Vector3 animOffset = Vector3.zero;
            Vector3 endPosition = Vector3.zero;
            endPosition.z = startPosition.z; // Maintain z position of NPC so draw order is not messed up.

            Vector3 startScale = m_mivilinAnim.transform.localScale;
            Vector3 targetScale = startScale * 0.57f;
            Vector3 maxScale = startScale + targetScale;

            while (elapsedTime < totalTime)
            {
                //Handle Scaling
                if (elapsedTime < 0.33333334f * totalTime)
                {
                    float duration = 0.33333334f * totalTime;
                    float t = Interpolate.EaseOutQuad(0f, 1f, elapsedTime, duration);
                    m_mivilinAnim.transform.localScale = Vector3.Lerp(startScale, maxScale, t);
                }
                else
                {
                    // The second phase covers the remaining two thirds, about 0.833 s, timed from
                    // the end of the first.
                    float duration = (1f - 0.33333334f) * totalTime;
                    float t = Interpolate.EaseInQuad(0f, 1f, elapsedTime - (0.33333334f * totalTime), duration);
                    m_mivilinAnim.transform.localScale = Vector3.Lerp(maxScale, targetScale, t);
                }


                //Handle Position
                float tempT = Interpolate.Linear(0f, 1f, elapsedTime, totalTime);
                Vector3 updatedPosition = Vector3.Lerp(startPosition, endPosition, tempT) + animOffset;
                m_mivilinAnim.transform.localPosition = updatedPosition;

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            m_mivilinAnim.transform.position = endPosition + animOffset;

            yield return null;

            UnityEngine.Object.Destroy(m_mivilinAnim.gameObject);

            m_mivilinAnim = null;

            AwardUnlockedMivilin();

            // Half-second pause after the award before the FSM moves on.
            yield return new WaitForSeconds(0.5f);
            Finish();
        }

        /// <summary>
        /// Resolves the id again, adds it to the placemat, and sends an unlock notification named
        /// "Character" plus the NPC's first name, for example "CharacterA" for first name "A". The
        /// fixed id skips the notification.
        /// </summary>
        private void AwardUnlockedMivilin()
        {
            String gottenNpcId = GetUnlockedMivilinId();
            AddNpcToPlacemat(gottenNpcId);

            if (gottenNpcId != "Smurfette")
            {
                string analyticsName = "Character" + mivilinDatabase.GetFirstName(gottenNpcId);
                TransactionalManager.instance.SendUnlockedMivilinNotification(analyticsName);
            }
        }

        /// <summary>
        /// Grows the NPC array by one, puts the new entry last, then assigns the model back to the
        /// presenter. Example: three existing NPCs give a four-slot array with the new NPC at index
        /// 3, and a null array gives a one-slot array.
        /// </summary>
        private void AddNpcToPlacemat(string npcId)
        {
            PlacematModel model = placematPresenter.model;

            NpcPlacematData[] newNpcs = null;

            if (model.npcs == null)
            {
                newNpcs = new NpcPlacematData[1];
            }
            else
            {
                newNpcs = new NpcPlacematData[model.npcs.Length + 1];
                model.npcs.CopyTo(newNpcs, 0);
            }

            newNpcs[newNpcs.Length - 1] = new NpcPlacematData(npcId);

            model.npcs = newNpcs;

            placematPresenter.model = model;
        }

    }
}

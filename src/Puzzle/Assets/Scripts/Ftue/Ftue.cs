/*
 * Describes one tutorial step as a JSON-mapped record: the condition that opens it, the conditions
 * that close it, the panel prefab to show, the inputs left allowed, and lists of target/data
 * pairs. Each FtueTuple names a slot in the panel (target) and says what to put there (data): a
 * text key, a Resources path for a placement prefab, or a Resources path for a sprite.
 * FtueInitializer reads textKeys, placements, images and showScrim from it. The field defaults
 * apply whenever the JSON leaves a field out.
 */
using System;
using UnityEngine;
using QuameVio.BubbleShooter;
using Newtonsoft.Json;

namespace QuameVio.Lannodex
{
    /*
     * ftue:
     *      name: CameraMoves
     *      showScrim: true
     *      levelNumber: 1
     *      prefabName: my_MiddleMissionStory
     *      textKeys: MY_TEST_KEY
     *      placements:
     *          - GreenMivilinPlacement, MivilinPaPa_ref
     *      closeConditions:
     *          ACTION
     *      allowedInputs:
     *          - PLAYFIELD
     */

    // Ftue defines a single ftue.
    // Ftues can contain text, images, and can be placed onto other ftues.

    [System.Serializable]
    public class Ftue
    {
        public enum OpenCondition
        {
            START,
            TURN,
            FOLLOWUP,
            SUPER_FULL,
            FREEZE,
            LOW_BUBBLES,
            SUPER_ACTIVATED,
        }

        public enum CloseCondition
        {
            ACTION,
            FIRST_ACTION,
            TAP,
            TIMEOUT,
            TURN_END
        }

        [System.Serializable]
        public class FtueTuple
        {
            [JsonProperty]
            public string target = "missing";

            [JsonProperty]
            public string data = "missing";
        }

        [JsonProperty]
        public string name = string.Empty;

        [JsonProperty]
        public bool showScrim;

        [JsonProperty]
        public int levelNumber;

        [JsonProperty]
        public string prefabName = "FtueOnePanelPopup";

        /// <summary>
        /// Empty arrays rather than null, so FtueInitializer can loop over these when the JSON
        /// omits them.
        /// </summary>
        [JsonProperty]
        public FtueTuple[] textKeys = new FtueTuple[0];

        [JsonProperty]
        public FtueTuple[] placements = new FtueTuple[0];

        [JsonProperty]
        public FtueTuple[] images = new FtueTuple[0];

        [JsonProperty]
        public OpenCondition openCondition = OpenCondition.TURN;

        [JsonProperty]
        public string openConditionParam = string.Empty;

        /// <summary>
        /// Unless the data says otherwise, a step closes on TAP or TIMEOUT.
        /// </summary>
        [JsonProperty]
        public CloseCondition[] closeConditions = new CloseCondition[]
        {
            CloseCondition.TAP,
            CloseCondition.TIMEOUT,
        };

        public bool shown;

        [JsonProperty]
        public InputLocker.Inputs[] allowedInputs = new InputLocker.Inputs[0];
        [JsonProperty]
        public string addBooster;
        [JsonProperty]
        public bool saveCompleteImmediately;
    }
}

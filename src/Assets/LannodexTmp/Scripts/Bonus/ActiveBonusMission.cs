/*
 * Holds the runtime state of one bonus mission the player is running: its id, when it expires, how
 * much progress has been made, and whether the player has accepted it. Equals compares progress,
 * id and expiration but not the acceptance flag. GetHashCode uses only expiration, so two objects
 * that Equals calls equal always hash alike.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class ActiveBonusMission : IEquatable<ActiveBonusMission>
    {

        public string bonusMissionId;

        /// <summary>
        /// This short form leaves progress at 0 and playerHasAccepted false.
        /// </summary>
        public ActiveBonusMission(string missionId, DateTimeOffset expiration)
        {
            this.bonusMissionId = missionId;
            this.expiration = expiration;
        }

        public ActiveBonusMission(string missionId, DateTimeOffset expiration, int progress, bool playerAccepted)
        {
            bonusMissionId = missionId;
            this.expiration = expiration;
            this.progress = progress;
            this.playerHasAccepted = playerAccepted;
        }

        /// <summary>
        /// Only the constructors set expiration; progress and the acceptance flag can change
        /// afterwards.
        /// </summary>
        public DateTimeOffset expiration { get; private set; }
        public int progress { get; set; }
        public bool playerHasAccepted { get; set; } // has the player read the prompt for the bonus mission at least once.

        public bool Equals(ActiveBonusMission other)
        {
            if (other == null)
            {
                return false;
            }
            return other.progress == this.progress && other.bonusMissionId == this.bonusMissionId && other.expiration == this.expiration;
        }

        public override int GetHashCode()
        {
            return expiration.GetHashCode();
        }
    }
}

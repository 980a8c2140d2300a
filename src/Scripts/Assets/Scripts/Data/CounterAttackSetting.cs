/*
 * Holds one boss counter-attack configuration as a plain value: an on/off flag, a health
 * percentage, a cover percentage, an attack count and nine per-kind weights. Equals compares every
 * field and GetHashCode uses only healthPercent. CompareTo orders settings by healthPercent first,
 * then enabled before disabled, then by attack count, then cover, then each weight in the order
 * listed.
 */
using System;
using UnityEngine;

/// <summary>
/// Because this is a struct, a freshly allocated array of it has every number at zero and enabled
/// false, which is what CounterAttackPresenter shows for a level that had no settings.
/// </summary>
public struct CounterAttackSetting :IComparable<CounterAttackSetting> ,IEquatable<CounterAttackSetting> {
    public bool enabled;
    public int healthPercent;
    public int coverPercent;
    public int redWeight;
    public int blueWeight;
    public int yellowWeight;
    public int greenWeight;
    public int tealWeight;
    public int purpleWeight;
    public int stoneWeight;
    public int chompyWeight;
    public int dragonFlyWeight;
    public int numberOfAttacks ;


    public bool Equals(CounterAttackSetting other) {
        return this.enabled == other.enabled &&
                this.healthPercent == other.healthPercent &&
                this.coverPercent == other.coverPercent &&
                this.redWeight == other.redWeight &&
                this.blueWeight == other.blueWeight &&
                this.yellowWeight == other.yellowWeight &&
                this.greenWeight == other.greenWeight &&
                this.tealWeight == other.tealWeight &&
                this.purpleWeight == other.purpleWeight &&
                this.stoneWeight == other.stoneWeight &&
                this.chompyWeight == other.chompyWeight &&
                this.dragonFlyWeight == other.dragonFlyWeight &&
                this.numberOfAttacks == other.numberOfAttacks;
    }

    /// <summary>
    /// Hashing only healthPercent still agrees with Equals, since equal settings always share that
    /// field; settings that differ only in weights land in the same bucket.
    /// </summary>
    public override int GetHashCode() {
        return this.healthPercent.GetHashCode();
    }

    /// <summary>
    /// Returns a negative number when this setting sorts first. Example: healthPercent 25 against
    /// 50 returns 25 - 50 = -25, so the lower threshold sorts first; with equal health, an enabled
    /// setting sorts before a disabled one.
    /// </summary>
    public int CompareTo(CounterAttackSetting other) {
        if (this.healthPercent != other.healthPercent) {
            return (this.healthPercent - other.healthPercent);
        }
        if (this.enabled && other.enabled == false) {
            return -1;
        }
        if (this.enabled == false && other.enabled) {
            return 1;
        }
        // Attack count is compared before cover and the weights, so it outranks them when
        // ordering.
        if (this.numberOfAttacks != other.numberOfAttacks) {
            return (this.numberOfAttacks - other.numberOfAttacks);
        }
        if (this.coverPercent != other.coverPercent) {
            return (this.coverPercent - other.coverPercent);
        }
        if (this.redWeight != other.redWeight) {
            return (this.redWeight - other.redWeight);
        }
        if (this.blueWeight != other.blueWeight) {
            return (this.blueWeight - other.blueWeight);
        }
        if (this.yellowWeight != other.yellowWeight) {
            return (this.yellowWeight - other.yellowWeight);
        }
        if (this.greenWeight != other.greenWeight) {
            return (this.greenWeight - other.greenWeight);
        }
        if (this.tealWeight != other.tealWeight) {
            return (this.tealWeight - other.tealWeight);
        }
        if (this.purpleWeight != other.purpleWeight) {
            return (this.purpleWeight - other.purpleWeight);
        }
        if (this.stoneWeight != other.stoneWeight) {
            return (this.stoneWeight - other.stoneWeight);
        }
        if (this.chompyWeight != other.chompyWeight) {
            return (this.chompyWeight - other.chompyWeight);
        }
        if (this.dragonFlyWeight != other.dragonFlyWeight) {
            return (this.dragonFlyWeight - other.dragonFlyWeight);
        }
        // Reached only when all thirteen fields match, so a zero here agrees with Equals.
        return 0;
    }
}

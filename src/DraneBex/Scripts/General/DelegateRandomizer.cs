using System;
using System.Collections.Generic;

/// <summary>
/// Collects actions and later runs each of them once, in shuffled order.
/// </summary>
public class DelegateRandomizer
{
    private List<Action> randomizedActions = new List<Action>();
    
    public DelegateRandomizer() { }

    public void Add(Action toRandomizerList)
    {
        randomizedActions.Add(toRandomizerList);
    }

    /// <summary>
    /// Each position is swapped with a random index anywhere in the list. Range's int upper bound
    /// is exclusive. Null entries are skipped. The list is cleared afterwards, so an action runs at
    /// most once per Add.
    /// </summary>
    public void RunRandomlyAndClear()
    {
        // randomize the list of actions first
        for (int currentPosition = 0; currentPosition < this.randomizedActions.Count; ++currentPosition)
        {
            // get a random item to swap with
            int swapDestination = UnityEngine.Random.Range(0, this.randomizedActions.Count);
            
            // if they're the same don't bother doing the swap
            if (swapDestination == currentPosition)
            {
                continue;
            }

            // swap
            Action temp = this.randomizedActions[currentPosition];
            this.randomizedActions[currentPosition] = this.randomizedActions[swapDestination];
            this.randomizedActions[swapDestination] = temp;
        }

        // call all of the actions in the randomized order
        for (int i = 0; i < this.randomizedActions.Count; i++)
        {
            if (this.randomizedActions[i] != null)
                this.randomizedActions[i]();
        }
        this.randomizedActions.Clear();
    }
}

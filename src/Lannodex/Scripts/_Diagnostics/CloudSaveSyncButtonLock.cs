using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Keeps a button locked until the save service reports a cloud sync, or until five seconds
    /// pass, whichever comes first.
    /// </summary>
    public class CloudSaveSyncButtonLock : MonoBehaviour
    {
        [SerializeField] private ButtonLocker m_buttonLocker;
        [SerializeField] private LannodexSaveService m_saveService;
        private bool locked;
        private const string lockKey = "CloudSaveSyncButtonLock";

        private void Awake()
        {
            locked = false;
        }

        private void Start()
        {
            // If sync already succeeded before Start, the button is never locked.
            if (!LannodexSaveService.cloudSyncSuccessful)
            {
                // button should be locked
                locked = true;
                m_buttonLocker.AddLock(lockKey);

                // listen for when the cloud sync is done
                m_saveService.CloudSyncSuccessfulEvent -= UnlockButton;
                // Removing before adding guarantees the handler is subscribed only once.
                m_saveService.CloudSyncSuccessfulEvent += UnlockButton;

                // start the timeout
                StartCoroutine(TimeoutRoutine());
            }
        }

        /// <summary>
        /// Safety release, so the button cannot stay locked if the sync event never fires.
        /// </summary>
        private IEnumerator TimeoutRoutine()
        {
            float endTime = Time.time + 5.0f;

            // wait for the timeout
            yield return new WaitForSeconds(5.0f);

            // if this timeout expires and the lock hasn't been removed yet, remove it manually
            if (locked)
            {
                UnlockButton(true);
            }
        }

        private void UnlockButton(bool isDataChanged)
        {
            // we no longer need to listen for chage events
            m_saveService.CloudSyncSuccessfulEvent -= UnlockButton;

            // unlock button
            m_buttonLocker.RemoveLock(lockKey);
            locked = false;
        }
    }
}

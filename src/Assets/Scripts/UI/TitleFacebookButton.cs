/*
 * Facebook login button for the title screen, visible only while the Facebook service is
 * initialized and nobody is logged in. It hides on wake if either fails, and shows or hides on
 * init by login state. On login success it stays visible, unlocked and relabeled.
 */
using UnityEngine;
using UnityEngine.UI;

using Facebook;
using Facebook.Unity;

using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    public class TitleFacebookButton : FacebookButton
    {
        protected override void OnAwake()
        {
            base.OnAwake();
            if (!FbService.instance.IsInitialized || FbService.instance.IsLoggedIn)
            {
                this.HideButton();
            }
        }

        protected override void OnInitDone()
        {
            if (FbService.instance.IsLoggedIn)
            {
                this.HideButton();
            }
            else
            {
                this.ShowButton();
            }
        }

        protected override void OnLoginSuccess()
        {
            // buttonLocker and lockKey are inherited from FacebookButton; removing the lock frees
            // the button after login.
            buttonLocker.RemoveLock(lockKey);
            buttonText.text = Frameworks.Localization.Localization.GetText("Logged In");
        }

        private void HideButton()
        {
            this.gameObject.SetActive(false);
        }

        private void ShowButton()
        {
            this.gameObject.SetActive(true);
        }
    }
}

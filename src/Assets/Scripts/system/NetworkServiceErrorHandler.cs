/*
 * Shows a "no internet" popup for Facebook service failures and for a static request any code can
 * raise. While enabled, the component listens to the static GenericNoInternetEvent and to
 * FbService's login, share-score and send-hearts failure events; disabling removes all of them. A
 * failure opens the popup only when its message is exactly "NO_INTERNET". The popup's close event
 * is hooked on open and unhooked on close, and the stored callback runs then.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class NetworkServiceErrorHandler : MonoBehaviour
    {
        [SerializeField]
        private QuameVio.BubbleShooter.PopupService m_popupService;
        [SerializeField]
        private string m_noInternetPopup = "FbNoInternetPopup";
        /// <summary>
        /// Holds a single callback; opening the popup again replaces one not yet run.
        /// </summary>
        private Action m_onPopupClosedCallback;

        public static void CallGenericNoInternetEvent( Action onPopupClosedCallback = null )
        {
            // Every enabled handler instance shows the popup; with none enabled the empty default
            // delegate makes this a no-op.
            GenericNoInternetEvent( onPopupClosedCallback );
        }

        /// <summary>
        /// Starts with an empty handler so raising it never hits a null delegate.
        /// </summary>
        private static event Action<Action> GenericNoInternetEvent = (a) => { };

        private void OnEnable()
        {
            GenericNoInternetEvent += this.HandleGenericNoInternet;
            this.BindTo( FbService.instance );
        }

        private void OnDisable()
        {
            GenericNoInternetEvent -= this.HandleGenericNoInternet;
            this.UnbindFrom( FbService.instance );
        }

        private void BindTo( FbService service )
        {
            if (service != null)
            {
                service.LoginFailedEvent += HandleLoginFail;
                service.ShareScoreFailedEvent += HandleShareScoreFail;
                service.SendHeartsFailedEvent += HandleSendHeartsFail;
            }
        }

        private void UnbindFrom( FbService service )
        {
            if (service != null)
            {
                service.LoginFailedEvent -= HandleLoginFail;
                service.ShareScoreFailedEvent -= HandleShareScoreFail;
                service.SendHeartsFailedEvent -= HandleSendHeartsFail;
            }
        }

        private void HandleGenericNoInternet( Action onPopupClosedCallback )
        {
            this.ShowNoInternetPopup( onPopupClosedCallback );
        }

        private void HandleLoginFail( string msg )
        {
            if (msg == "NO_INTERNET")
            {
                this.ShowNoInternetPopup();
            }
        }

        private void HandleSendHeartsFail( string msg )
        {
            if (msg == "NO_INTERNET")
            {
                this.ShowNoInternetPopup();
            }
        }

        private void HandleShareScoreFail( string msg )
        {
            if (msg == "NO_INTERNET")
            {
                this.ShowNoInternetPopup();
            }
        }

        private void ShowNoInternetPopup( Action onPopupClosedCallback = null )
        {
            // If the service has no popup by the configured name, nothing opens and the callback
            // is not stored.
            var popupInstance = m_popupService.GetPopup<BubbleShooter.ClosePopup>( m_noInternetPopup );
            if (popupInstance != null)
            {
                popupInstance.CloseEvent += this.CloseNoInternetPopup;
                this.m_onPopupClosedCallback = onPopupClosedCallback;

                m_popupService.OpenAndGoToFrontOfQueue( popupInstance );
            }
        }

        private void CloseNoInternetPopup()
        {
            var popupInstance = m_popupService.GetPopup<BubbleShooter.ClosePopup>( m_noInternetPopup );
            if (popupInstance != null)
            {
                popupInstance.CloseEvent -= this.CloseNoInternetPopup;
                m_popupService.ClosePopup( popupInstance );

                if (this.m_onPopupClosedCallback != null)
                {
                    this.m_onPopupClosedCallback();
                    // Cleared after running so a callback fires at most once.
                    this.m_onPopupClosedCallback = null;
                }
            }
        }
    }
}

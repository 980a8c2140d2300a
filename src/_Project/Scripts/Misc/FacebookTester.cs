/*
 * Debug component that appends a message to a UI Text for each event the Facebook service raises,
 * and exposes DoLogin for wiring to a button. Awake takes the service instance, OnEnable
 * subscribes to seven events and OnDisable removes the same seven, so Awake must run before any
 * handler can attach.
 */
using QuameVio.Frameworks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FacebookTester : MonoBehaviour 
{
	[SerializeField] Text m_fbLog = null;

    /// <summary>
    /// Held through the IFacebookService interface and taken from FbService.instance in Awake.
    /// </summary>
    IFacebookService fbService;

    void Awake()
    {
        fbService = FbService.instance;
    }

    public void DoLogin()
    {
        // Starts a login with an empty permission list.
        fbService.Login(new string[0]);
    }

    void OnEnable()
    {
        fbService.FacebookHideUnityEvent += HandleFacebookHideUnityEvent;
        fbService.FacebookInitDoneEvent += HandleFacebookInitDoneEvent;
        fbService.FriendsListUpdated += HandleFriendsListUpdated;
        fbService.LoginCancelledEvent += HandleLoginCancelledEvent;
        fbService.LoginFailedEvent += HandleLoginFailedEvent;
        fbService.LoginStartedEvent += HandleLoginStartedEvent;
        fbService.LoginSuccessEvent += HandleLoginSuccessEvent;
    }

    void HandleLoginSuccessEvent()
    {
		m_fbLog.text += "Login Success!\n";
    }

    void HandleLoginStartedEvent()
    {
		m_fbLog.text += "Login started.\n";
    }

    void HandleLoginFailedEvent(string obj)
    {
		m_fbLog.text += "Login failed. " + obj + " \n";
    }

    /// <summary>
    /// Unlike the first three handlers, the cancelled, friends, init and hide messages add no
    /// newline, so the next message follows on the same line.
    /// </summary>
    void HandleLoginCancelledEvent()
    {
		m_fbLog.text += "Login cancelled.";
    }

    void HandleFriendsListUpdated()
    {
		m_fbLog.text += "Friend list updated.";
    }

    void HandleFacebookInitDoneEvent()
    {
		m_fbLog.text += "Fb Init done.";
    }

    void HandleFacebookHideUnityEvent(bool obj)
    {
		m_fbLog.text += "Facebook Hide Unity (" + obj +").";
    }

    void OnDisable()
    {
        fbService.FacebookHideUnityEvent -= HandleFacebookHideUnityEvent;
        fbService.FacebookInitDoneEvent -= HandleFacebookInitDoneEvent;
        fbService.FriendsListUpdated -= HandleFriendsListUpdated;
        fbService.LoginCancelledEvent -= HandleLoginCancelledEvent;
        fbService.LoginFailedEvent -= HandleLoginFailedEvent;
        fbService.LoginStartedEvent -= HandleLoginStartedEvent;
        fbService.LoginSuccessEvent -= HandleLoginSuccessEvent;
    }
}

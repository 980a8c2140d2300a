/*
 * Declares popup operations: Prepare from a string-keyed configuration, then Show and Close.
 * Alongside them are lifecycle events and OnDismiss and OnAction methods, whose PopupEventArgs
 * argument matches the one carried by the Dismiss and Action events.
 */
using System;

namespace DeltaDNA
{
    using System.Collections.Generic;

    /// <summary>
    /// A simple interface which can be extended to create game-specific
    /// popup implemenations.
    /// </summary>
    public interface IPopup
    {
        event EventHandler BeforePrepare;

        event EventHandler AfterPrepare;

        event EventHandler BeforeShow;

        event EventHandler BeforeClose;

        event EventHandler AfterClose;

        event EventHandler<PopupEventArgs> Dismiss;

        event EventHandler<PopupEventArgs> Action;

        void Prepare(Dictionary<string, object> configuration);

        void Show();

        void Close();

        void OnDismiss(PopupEventArgs eventArgs);

        void OnAction(PopupEventArgs eventArgs);
    }
}

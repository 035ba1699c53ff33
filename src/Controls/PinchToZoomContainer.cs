/*
 * Wraps one content view and zooms it with a pinch gesture: the anchor is set when the pinch
 * starts, and the scale is multiplied while it runs.
 */
using System;
using Xamarin.Forms;

namespace Acquisition.Controls
{
    /// <summary>Scales its content on a pinch, around the pinch's origin; never below its own size.</summary>
    public class PinchToZoomContainer : ContentView
    {
        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
                return;
            if (e.Status == GestureStatus.Started)
            {
                // ScaleOrigin is relative to the view (0 to 1), the same range as AnchorX and
                // AnchorY.
                Content.AnchorX = e.ScaleOrigin.X;
                Content.AnchorY = e.ScaleOrigin.Y;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // e.Scale is the change since the last update, so scales multiply: 2 then 1.5
                // gives 3. Shrinking stops at 1.
                Content.Scale = Math.Max(1, Content.Scale * e.Scale);
            }
        }
    }
}

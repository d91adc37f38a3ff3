/*
 * Handler signature for events raised when a scroll position changes.
 */
using System;

namespace BrireVel
{
	public delegate void ScrollPositionChangedEventHandler(System.Object sender, ScrollPositionChangedEventArgs e);
}

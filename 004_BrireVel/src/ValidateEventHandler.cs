/*
 * Handler signature for validation events that carry ValidateEventArgs.
 */
namespace BrireVel
{
	public delegate void ValidateEventHandler(
		object sender, 
		ValidateEventArgs e);
}

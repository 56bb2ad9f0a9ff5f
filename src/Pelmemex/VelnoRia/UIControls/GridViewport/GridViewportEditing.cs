using System;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.UIControls.GridViewport;
namespace Pelmemex.VelnoRia.UIControls.GridViewport
{
	/// <summary>
	/// Defines the possible editing modes
	/// </summary>
	public enum EditingMode : int
	{
		/// <summary>
		/// Modifies a set of Control Points to define a Biquadratic Function
		/// </summary>
		UniformBiquadraticQ9 = -2,
		/// <summary>
		/// Modifies a set of Control Points to define a Bilinear Function
		/// </summary>
		UniformBilinearQ4 = -3,
		/// <summary>
		/// The function range and domain are both contained within the 
		/// viewPortBounds.  Scrolling the images/grids within viewPort
		/// is disabled.
		/// </summary>
		Panning = -1,
		/// <summary>
		/// Programmatically change the divisions of the Grid.
		/// </summary>
		Grid = 0,
		/// <summary>
		/// Nodes and Panels will be activated (or deactivated) by the user.
		/// </summary>
		Block = 1,
		/// <summary>
		/// Each chamber, even those who are no part of the Grid, will be 
		/// activated (or deactivated) by the user
		/// </summary>
		Chamber = 2
	};
	/// <summary>
	/// Used to create viewports with different appearance and behavior.
	/// </summary>
	public enum Shape :int
	{
		/// <summary>
		/// Rectilinear is listed first, so as the zero value it is the default for any uninitialized
		/// Shape field.
		/// </summary>
		Rectilinear,
		Bilinear,
		Biquadratic
	}
	#region Delegates
	/// <summary>
	/// Shares the EventHandler signature, so handlers written for plain EventHandler can be reused
	/// as long as they take no derived event data.
	/// </summary>
	public delegate void RangeChangedEventHandler(object sender,EventArgs e);
	public delegate void RangeChangingEventHandler(object sender,EventArgs e);
	/// <summary>
	/// Passes the mouse point with an object value rather than an EventArgs, so handlers must cast
	/// value themselves, and it may be null.
	/// </summary>
	public delegate void TrackMousePointEventHandler(Point point, object value);
	#endregion
}

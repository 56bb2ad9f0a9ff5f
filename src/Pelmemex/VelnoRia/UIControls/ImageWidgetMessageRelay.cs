/*
 * Keeps a list of distinct ImageWidget listeners and walks it for each relayed message. For
 * VisibleAreaChanged it calls GetVisibleArea on the sender once per non-null registered widget;
 * ScrollView has no action.
 */
using System.Collections;

namespace Pelmemex.VelnoRia.UIControls
{
	internal class ImageWidgetMessageRelay
	{
		public enum RelayMessages
		{
			VisibleAreaChanged,
			ScrollView,
		}
		protected ArrayList ImageWidgets = new ArrayList();
		public ImageWidgetMessageRelay()
		{
		}
		/// <summary>
		/// Adds the widget only when that same widget is not already in the list.
		/// </summary>
		public void RegisterListener(ImageWidget widget)
		{
			for(int i = 0; i < ImageWidgets.Count; i ++)
			{
				ImageWidget w = (ImageWidget) ImageWidgets[i];
				if(w != null && w == widget)
					return;
			}
			ImageWidgets.Add(widget);
		}
		public void RelayMessage(RelayMessages message, ImageWidget sender)
		{
			for(int i = 0; i < ImageWidgets.Count; i ++)
			{
				ImageWidget w = (ImageWidget) ImageWidgets[i];
				if(w != null)
				{
					switch(message)
					{
						case RelayMessages.VisibleAreaChanged :
							sender.GetVisibleArea();
							break;
						case RelayMessages.ScrollView :
							break;
					}
				}
			}
		}
	}
}

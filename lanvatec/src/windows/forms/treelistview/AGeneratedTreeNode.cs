/*
 * Base for tree nodes whose items are produced by subclasses rather than held as child nodes. A
 * subclass exposes its items through an enumerator and raises an update event, passing itself,
 * when they change.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// Summary description for AGeneratedTreeNode.
	/// </summary>
	[Serializable]
	public abstract class AGeneratedTreeNode : System.Windows.Forms.TreeNode
	{
		/// <summary>
		/// Backing delegate for needUpdate; it stays null until the first handler subscribes.
		/// </summary>
		private onUpdateNeeded needUpdateHandler;
		public event onUpdateNeeded needUpdate
		{
			// Synchronized accessors serialize subscribe and unsubscribe on this instance.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { needUpdateHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{ needUpdateHandler-= value;}
		}

		public AGeneratedTreeNode( string name, int imageIndex ) : base( name, imageIndex, imageIndex )
		{
		}
		
		public abstract IEnumerator getItems();

		public abstract void hook();

		public abstract void unhook();

		protected void sendUpdateEvent()
		{
			// Invoking the delegate with no subscribers would throw NullReferenceException, so the
			// event is raised only when a handler exists.
			if( needUpdateHandler != null )
				needUpdateHandler( this );
		}

	}
}

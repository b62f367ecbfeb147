/*
 * Declares the contract a visual component offers its host. It covers property access and method
 * calls by string name, and lists of property, event and method names. It also covers code
 * generation to a StreamWriter, geometry, font, colour and visibility control, and a design-mode
 * flag. Each on-event hook takes one Object and returns bool, and listeners are registered by
 * event name. Message and input dialogs complete the contract. A companion struct holds small
 * integer codes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Alravia.Data.UniversalDataProvider;
using System.Windows.Forms;

namespace Alravia.Data
{
	public interface AlraviaComponentObjectInterface
	{
		void init();
		/// <summary>
		/// Properties are addressed by string name, so any implementation can be driven generically
		/// using the names from getPropertyNames.
		/// </summary>
		bool setProperty(string propertyName, object value);
		object getProperty(string propertyName);
		/// <summary>
		/// Arguments travel in an untyped ArrayList, so their count and types are checked only
		/// inside the implementation.
		/// </summary>
		object invokeMethod(string name, ArrayList argv);
		string[] getPropertyNames();
		string getPropertyDescription(string s);
		string[] getEventNames();
		string[] getMethodNames();
		/// <summary>
		/// Generated text goes to the caller's writer, and header is passed through with it.
		/// </summary>
		bool codeGenerate(StreamWriter writer, string header);
		void setValue(string val);
		Control getAwtComponent();
		ContainerControl getAwtContainer();
		AlraviaComponentObjectInterface getComponentObjectInterface();
		bool getDesignMode();
		void setDesignMode(bool b);
		void setObjectName(string s);
		String getObjectName();
		String getClassName();
		void setClassName(string s);
		void setSelected(bool b);
		void setToolTip(bool b);
		/// <summary>
		/// Graphics arguments here and in paint, update and updateGraphics are typed as Object, so
		/// callers need no particular drawing type at compile time.
		/// </summary>
		void repaintComponent(Object g);
		void enableMouseEvents();
		void setLocation(int x, int y);
		void setSize(int w, int h);
		void setBounds(int x, int y, int w, int h);
		Rectangle getBounds();
		Size getSize();
		void setFont(Font f);
		Font getFont();
		void setBackground(Color c);
		Color getBackground();
		void setForeground(Color c);
		Color getForeground();
		bool isVisible();
		bool isShowing();
		void paint(Object g);
		void update(Object g);
		void paintComponents(Object g);
		void list();
		void show();
		void show(bool b);
		void hide();
		Object getGraphics();
		void enable();
		void disable();
		bool isEnabled();
		void repaint();
		void repaint(long when);
		void repaint(int x, int y, int w, int h);
		Image createImage(int w, int h);
		bool getMoveable();
		bool getResizeable();
		bool getDirty();
		void setDirty(bool b);
		void setVisible(bool b);
		void setEnabled(bool b);
		void setShadowStyle(string s);
		void setBorderWidth(int i);
		String getTable();
		String getParentName();
		String getRecordSet();
		void setRecordSet(String val);
		void setKeyListenerGroup(String val);
		void updateGraphics(Object obj);
		Object update();
		bool onInit(Object arg);
		bool onDestroy(Object arg);
		bool onLoad(Object arg);
		bool onUnload(Object arg);
		bool onGotFocus(Object arg);
		bool onLostFocus(Object arg);
		/// <summary>
		/// Every hook shares one shape: a single Object argument and a bool result.
		/// </summary>
		bool onMouseDown(Object arg);
		bool onMouseUp(Object arg);
		bool onMouseEnter(Object arg);
		bool onMouseExit(Object arg);
		bool onMouseMove(Object arg);
		bool onMouseDrag(Object arg);
		bool onMouseDrop(Object arg);
		bool onClick(Object arg);
		bool onDoubleClick(Object arg);
		bool onRightClick(Object arg);
		bool onSelect(Object arg);
		bool onDeselect(Object arg);
		bool onKeyDown(Object arg);
		bool onKeyUp(Object arg);
		bool onChange(Object arg);
		bool onDataNotify(Object arg);
		bool onDataUpdate(Object arg);
		bool onPaint(Object arg);
		bool onTimer(Object arg);
		bool onHelp(Object arg);
		bool onError(Object arg);
		bool onDialogAction(Object arg);
		bool onPopupSelection(Object arg);
		bool onEventNotify(Object arg);
		/// <summary>
		/// A registration pairs a listener with an event name, while fireEvent takes only the name.
		/// </summary>
		void addListener(AlraviaComponentObjectInterface listener, String eventName);
		void removeListener(AlraviaComponentObjectInterface listener, String eventName);
		void fireEvent(String eventName);
		/// <summary>
		/// The overloads add a title and then a button mask, and each returns an int result.
		/// </summary>
		int msgBox(string message);
		int msgBox(string message, string title);
		int msgBox(string message, int btnMask, string title);
		string inputBox(string prompt, string title);
		string inputBox(string prompt, string title, string defaultValue);
	}

	/// <summary>
	/// Values repeat across groups: RAISED, LEFT, VERTICAL and STATIC are all 1, so a bare number
	/// does not identify its group without context.
	/// </summary>
	public struct AlraviaComponentObjectInterface_Fields
	{
		public const int RAISED = 1;
		public const int RECESSED = 2;
		public const int ETCHEDIN = 3;
		public const int ETCHEDOUT = 4;
		public const int GROUPBOX = 5;
		public const int LEFT = 1;
		public const int RIGHT = 2;
		public const int TOP = 3;
		public const int BOTTOM = 4;
		public const int CENTER = 5;
		public const int VERTICAL = 1;
		public const int HORIZONTAL = 2;
		public const int STATIC = 1;
		public const int DYNAMIC = 2;
	}
}

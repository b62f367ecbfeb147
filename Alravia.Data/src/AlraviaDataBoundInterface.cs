/*
 * Declares access to a component object and a get/set data-notify flag.
 */
namespace Alravia.Data
{
	public interface AlraviaDataBoundInterface
	{
		AlraviaComponentObjectInterface getComponentObjectInterface();
		bool getDataNotify();
		void setDataNotify(bool b);
	}
}

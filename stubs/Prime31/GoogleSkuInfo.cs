// Stand-in for Prime31's GoogleSkuInfo (namespace Prime31): not the real library.
// A product's store listing. Billing here lists none, so none is ever made.
namespace Prime31
{
	public class GoogleSkuInfo
	{
	}
}

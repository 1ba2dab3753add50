// Stand-in for Apex Path's IHaveAttributes.
namespace Apex.Common
{
	public interface IHaveAttributes
	{
		AttributeMask attributes { get; }
	}
}

using BelneVel.KRCModel;
using BelneVel.PlugIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelneVel.PlugIn.Tests
{
	public class Smoke
	{
		class P : PlugInBase { public void Go() { SetSoftKeyBar("skOther"); } }

		[Fact]
		public void Bar()
		{
			var model = new KRCModelStandIn();
			var p = new P();
			Assert.True(((IPlugIn)p).Connect(model));
			p.Go();
			Assert.Equal("skOther", model.Commands.SoftKeyBar.Name);
		}
	}
}

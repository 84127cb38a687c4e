using System.Linq;
using System.Threading.Tasks;
using WelriZo.Core.Data;
using WelriZo.Core.ViewModels;
using Xunit;

namespace WelriZo.Tests
{
	// What WelriZoWebService itself must get right that no job test reaches, against the stand-in server.
	public class WebServiceTests : ServerTest
	{
		[Fact]
		public async Task Search_TextIsEscaped()
		{
			var search = new SearchViewModel { SearchText = "Butter & Ghee", Filter = Filter.All };   // not "Butter" (Cultured Raw Butter)
			await search.Search();
			// Escaped, the ampersand stays part of the text. Only category 3 matches, and no
			// product.
			Assert.Equal(3, search.Results.Categories.Single().Id);
			Assert.Empty(search.Results.Products);
		}
	}
}

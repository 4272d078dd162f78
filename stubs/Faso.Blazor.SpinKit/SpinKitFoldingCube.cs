// Stand-in for Faso.Blazor.SpinKit's SpinKitFoldingCube (the package is not served here):
// renders the folding-cube spinner markup, four cubes in a square.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Faso.Blazor.SpinKit
{
    public class SpinKitFoldingCube : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sk-folding-cube");
            for (var cube = 1; cube <= 4; cube++)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", $"sk-cube{cube} sk-cube");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}

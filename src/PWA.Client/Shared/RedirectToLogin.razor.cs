using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace PWA.Client.Shared
{
    public class RedirectToLogin : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }

        protected override void OnInitialized()
        {
            // The sign-in page reads the return URL from the navigation state, not from a returnUrl query
            Navigation.NavigateToLogin("authentication/login");
        }
    }
}

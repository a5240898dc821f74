global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Net.Http;
global using System.Reflection;
global using System.Text.Json;
global using System.Threading.Tasks;

global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using Microsoft.AspNetCore.Components.Web.Virtualization;
global using Microsoft.AspNetCore.Components.WebAssembly.Http;
global using Microsoft.JSInterop;

global using Renmevik.KeywordFilterLibrary;

global using KeywordFilterBlazor;
global using KeywordFilterBlazor.Pages;

/*
 * Declares a single delegate type whose callbacks receive one date passed as a string.
 */
using System;		
using ESAnywhere.ESProperties;		
using Newtonsoft.Json;		
using Xamarin.Forms;		
using System.Net.Http;		
using ESAnywhere.UserDialogs;
using ModernHttpClient;
using ESAnywhere.Models;
using Xamarin;

namespace ESAnywhere.Consumer
{
	public delegate void DlgLastSubmittedDate(String date);
}

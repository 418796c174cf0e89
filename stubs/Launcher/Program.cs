// Stand-in for Android's launcher: starts the head's MainLauncher activity on the stand-in host,
// which then takes touches from standard input until it ends.
return Xamarin.Forms.Platform.Android.Host.Run(typeof(MivoNia.Droid.MainActivity).Assembly);

// Called when the splash screen has finished.

public delegate void OnSplashEnd();

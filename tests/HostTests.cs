// The start (host/): the splash scene leads to the login screen, and a login opens the main menu with the user's data.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using UnityEngine;
using Xunit;
using Sdk = com.solmevio.lordariobingo.LordaRioFacade;

public class HostTests
{
	internal static void Run(float fSeconds)
	{
		// Steps of 0.02 s until the total reaches fSeconds.
		for (float t = 0f; t < fSeconds; t += 0.02f)
			Engine.Step(0.02f);
	}

	internal static void RunUntilPanel(string sPanel)
	{
		// Polls every 0.1 s for up to 15 seconds of engine time. On timeout it returns without
		// failing, and the caller's assert checks the panel.
		for (float fEnd = Engine.Time + 15f; !Commands.Show().StartsWith("panel: " + sPanel + "\n") && Engine.Time < fEnd; )
			Run(0.1f);
	}

	internal static LordaRioServer.Server StartGame(string sUser)
	{
		// The server is built with 0 and started before its Port is read for the SDK address. The
		// engine is reset before the splash scene is built.
		LordaRioServer.Server pServer = new LordaRioServer.Server(0);
		pServer.Start();
		Engine.Reset();
		Sdk.Server = IPAddress.Loopback + ":" + pServer.Port;
		Sdk.UserName = sUser;
		Scenes.BuildSplash();
		return pServer;
	}

	[Fact]
	public void SplashImagesAndAnimatedLoadingLabelThenLoginScreen()
	{
		LordaRioServer.Server pServer = StartGame("Ann");
		Run(1f);
		Assert.Contains("splash image 1", Commands.Show());
		Run(2f);
		Assert.Contains("splash image 2", Commands.Show());
		string sLabels = "";
		// Collects the screen of every frame until the GUI controller exists, for up to 10
		// seconds, so that both animated label states can be found.
		while (GuiController.m_Instance == null && Engine.Time < 10f)
		{
			Engine.Step(0.02f);
			sLabels += Commands.Show();
		}
		Assert.Contains("Loading Label: Loading\n", sLabels);
		Assert.Contains("Loading Label: Loading.\n", sLabels);
		RunUntilPanel("LoginScreen");
		Assert.StartsWith("panel: LoginScreen\n", Commands.Show());
		pServer.Stop();
	}

	[Fact]
	public void LoginOpensMainMenuWithNameGoldPictureAndOnlineFriend()
	{
		LordaRioServer.Server pServer = StartGame("Bob");
		// the first player is a host process of its own, logged in by the time we look
		ProcessStartInfo pInfo = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --server " + Sdk.Server + " --user Ann");
		pInfo.RedirectStandardInput = pInfo.RedirectStandardOutput = pInfo.RedirectStandardError = true;
		Process pAnn = Process.Start(pInfo);
		// Ann's script logs in after 9 seconds, shows her screen, then stays 30 seconds so she is
		// online while Bob looks. The loop below blocks until her main menu line is printed.
		pAnn.StandardInput.WriteLine("wait 9\ncall LoginScreen OnLoginClick\nwait 3\nshow\nwait 30\nquit");
		string sLine;
		while ((sLine = pAnn.StandardOutput.ReadLine()) != null && sLine != "panel: MainMenu")
		{
		}
		RunUntilPanel("LoginScreen");
		Commands.Run("call LoginScreen OnLoginClick");
		RunUntilPanel("MainMenu");
		Run(3f);
		string sShow = Commands.Show();
		// Cleans up before the asserts, so a failed assert leaves no process or server running.
		if (!pAnn.HasExited)
			pAnn.Kill();
		pServer.Stop();
		Assert.StartsWith("panel: MainMenu\n", sShow);
		Assert.Contains("ProfileNameLabel: Bob\n", sShow);
		Assert.Contains("ProfileMoneyLabel: 15,000\n", sShow);	// start gold and the welcome bonus
		Assert.Contains("m_ProfileImage: picture", sShow);
		// The two players online are Bob and Ann, and Ann counts as an online friend.
		Assert.Contains("OnlinePlayersLabel: 2 players online\n", sShow);
		Assert.Contains("FriendOnlineLabel: 1 friends online\n", sShow);
		Assert.Contains("NameLabel: Ann\n", sShow);
	}
}

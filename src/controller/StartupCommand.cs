using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;
using view;
using view.components.sound;

namespace controller
{
	/// <summary>
	/// Registers every proxy, the SoundMediator on the one SoundManager and the MainGuiMediator on
	/// the GUI root (the body), then loads the sitemap, which sends the first "changeScene".
	/// </summary>
	public class StartupCommand : SimpleCommand
	{
		public override void Execute(INotification notification)
		{
			Facade.RegisterProxy(new NavigationProxy());
			Facade.RegisterProxy(new SitemapAndLoginProxy());
			Facade.RegisterProxy(new LegoModelProxy());
			Facade.RegisterProxy(new WorldProxy());
			Facade.RegisterProxy(new PlayerProxy());
			Facade.RegisterProxy(new EconomyProxy());
			Facade.RegisterProxy(new AchivementProxy());
			Facade.RegisterProxy(new BuildStateProxy());
			Facade.RegisterProxy(new SaveLoadProxy());
			Facade.RegisterProxy(new UnlockCodeProxy());
			Facade.RegisterProxy(new TimerProxy());
			Facade.RegisterProxy(new PageDataProxy());

			Facade.RegisterMediator(new SoundMediator(SoundManager.instance.gameObject));
			GameObject gui = notification.Body as GameObject;
			if (gui != null)
			{
				Facade.RegisterMediator(new MainGuiMediator(gui));
			}
			Object.DontDestroyOnLoad(new GameObject("TouchInput", typeof(input.TouchInput)));

			// Online on a device the sitemap waits for the endpoint settings (MainGuiMediator).
			if (gui == null || !MainGuiMediator.SitemapWaitsForEndpointSettings)
			{
				Facade.RetrieveProxy<SitemapAndLoginProxy>().LoadSitemapData();
			}
		}
	}
}

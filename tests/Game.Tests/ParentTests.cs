using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The parent area's panels: the child profile, the rest time, about us and the recommended apps.</summary>
    public class ParentTests
    {
        static T Panel<T>() where T : Component
        {
            var panel = new GameObject(typeof(T).Name);
            panel.SetActive(false);
            T component = panel.AddComponent<T>();
            TestHost.Fill(component);
            return component;
        }

        [Fact]
        public void RestTimeChoiceReachesTheRestTimerAndAboutUsAndRecommendedAppsShowWhatTheServerSent()
        {
            TestHost.Game();
            var rest = Panel<SettingRestTimePanel>();
            rest.TimeList.AddRange(new[] { 10, 20, 30, 60, -1 });
            for (int i = 0; i < rest.TimeList.Count; i++)
            {
                rest.ToggleList.Add(new GameObject("time" + i).AddComponent<Toggle>());
                rest.ChoosedImg.Add(new GameObject("chosen" + i).AddComponent<Image>());
                rest.NumTextList.Add(new GameObject("number" + i).AddComponent<Text>());
                rest.TextList.Add(new GameObject("text" + i).AddComponent<Text>());
            }
            int restTime = ProxyPlayer.Instance.RestTime;
            rest.Open();
            int choice = rest.TimeList.FindIndex(t => t > 0 && t != restTime);
            rest.ToggleList[choice].isOn = true;
            Assert.Equal(rest.TimeList[choice] * 60, TestHost.Get(GameRest.Instance, "_waitRestTime"));
            ProxyPlayer.Instance.Savetime(restTime);

            var about = Panel<AboutUsPanel>();
            var apps = Panel<RecAppPanel>();
            TestHost.Set(apps.RecAppView, "ParentCenterAdObj", new System.Collections.Generic.List<SongRecommendUI> { (SongRecommendUI)TestHost.Get(apps.RecAppView, "AdTemplate") });
            using (ContentServer.Server.Start())
            {
                ProxyNetData.Instance.InitNetData();
                for (int i = 0; i < 100 && (ProxyNetData.Instance.AboutusInfo == null || ProxyNetData.Instance.ParentCenterValue == null); i++) Engine.Run(0.05f);
                about.Open();
                apps.Open();
                for (int i = 0; i < 100 && ((RawImage)TestHost.Get(about, "page1Image")).texture == null; i++) Engine.Run(0.05f);
            }
            Assert.Equal(640, ((RawImage)TestHost.Get(about, "page1Image")).texture.width);
            Assert.Equal("Parents' tips", ((SongRecommendUI)TestHost.Get(apps.RecAppView, "AdTemplate")).Name.text);
            Assert.Equal("Counting game", ((RectTransform)TestHost.Get(apps.RecAppView, "AppContent")).GetComponentInChildren<SongRecommendUI>().Name.text);
            Object.Destroy(rest.gameObject);
            Object.Destroy(about.gameObject);
            Object.Destroy(apps.gameObject);
        }

        [Fact]
        public void ChildProfileSavesABirthdayAndAHeadAndShowsTheAgeTheHeadAndAChosenPhoto()
        {
            TestHost.Game();
            PlayerPrefs.DeleteKey("BabyData");
            var panel = new GameObject("person");
            panel.SetActive(false);
            var person = panel.AddComponent<PersonCenterPanel>();
            TestHost.Fill(person);
            person.HeadList = person.BabyPanel.HeadList = new[] { new Sprite(), new Sprite(), new Sprite() };
            for (int i = 1; i <= 3; i++)
            {
                var head = new GameObject(i.ToString());
                head.AddComponent<Image>();
                head.AddComponent<Toggle>();
                head.transform.SetParent(person.BabyPanel.HeadPanel.transform);
            }
            foreach (Button label in new[] { person.NameBtn, person.AgeBtn })
            {
                new GameObject("label").AddComponent<Text>().transform.SetParent(label.transform);
            }
            person.BabyPanel.DateP._textPatten.AddComponent<Text>();
            panel.SetActive(true);
            Engine.Step();

            person.Open();
            person.PortraitBtn.onClick.Invoke();
            Engine.Step();
            BabyDataPanel baby = person.BabyPanel;
            baby.ChooseDate();
            Engine.Run(0.1f);
            baby.DateP.OkBtn.onClick.Invoke();
            baby.PortraitBtn.onClick.Invoke();
            baby.HeadPanel.transform.GetChild(2).GetComponent<Toggle>().isOn = true;
            baby.SaveHeadBtn.onClick.Invoke();
            baby.SaveBtn.onClick.Invoke();

            Assert.NotEqual("", ProxyPlayer.Instance.BabyDataList[1]);
            Assert.Matches("^(\\d+岁)?(\\d+个月)?$", person.AgeBtn.GetComponentInChildren<Text>(true).text);
            Assert.NotEqual("", person.AgeBtn.GetComponentInChildren<Text>(true).text);
            Assert.True(person.AgeBtn.gameObject.activeSelf);
            Assert.Same(person.HeadList[2], person.PortraitImg.sprite);

            person.PortraitBtn.onClick.Invoke();
            baby.GetPicBtn.onClick.Invoke();
            Engine.Run(0.1f);
            Assert.Equal(1, baby.Head.sprite.texture.width);
            Object.Destroy(panel);
        }
    }
}

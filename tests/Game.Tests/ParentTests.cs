/*
 * Builds the parent-area panels with TestHost.Panel, adds by hand the toggles, images, texts and
 * head objects their code looks up, then drives them through button and toggle events. One test
 * sends a rest-time choice to GameRest and fills the about-us and recommended-apps panels from the
 * content server. The other saves a birthday and a head through the date picker, then checks the
 * shown age, the portrait, a chosen photo, and the picker opened on its own. The tests put back
 * the saved rest time they change and delete BabyData before use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The parent area's panels: the child profile, the rest time, about us and the recommended apps.</summary>
    public class ParentTests
    {
        [Fact]
        public void RestTimeChoiceReachesTheRestTimerAndAboutUsAndRecommendedAppsShowWhatTheServerSent()
        {
            TestHost.Game();
            var rest = TestHost.Panel<SettingRestTimePanel>();
            // Five choices in minutes, with -1 among them. Each choice needs its own toggle,
            // chosen image, number text and text, matched by index.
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
            // Takes the first positive choice that differs from the saved rest time, so turning
            // its toggle on is a real change. With 10 saved, that is 20, and 20 * 60 = 1200
            // seconds must reach GameRest's _waitRestTime.
            int choice = rest.TimeList.FindIndex(t => t > 0 && t != restTime);
            rest.ToggleList[choice].isOn = true;
            Assert.Equal(rest.TimeList[choice] * 60, TestHost.Get(GameRest.Instance, "_waitRestTime"));
            // Saves the original rest time back.
            ProxyPlayer.Instance.Savetime(restTime);

            var about = TestHost.Panel<AboutUsPanel>();
            var apps = TestHost.Panel<RecAppPanel>();
            // The apps view's ad object list holds its own template, so the fetched parent-centre
            // ad fills that template.
            TestHost.Set(apps.RecAppView, "ParentCenterAdObj", new System.Collections.Generic.List<SongRecommendUI> { (SongRecommendUI)TestHost.Get(apps.RecAppView, "AdTemplate") });
            using (ContentServer.Server.Start())
            {
                ProxyNetData.Instance.InitNetData();
                TestHost.RunUntil(() => ProxyNetData.Instance.AboutusInfo != null && ProxyNetData.Instance.ParentCenterValue != null);
                int opened = 0;
                // Both Open calls must run their callbacks before returning, because the server
                // data is already present.
                about.Open(() => opened++);
                apps.Open(() => opened++);
                Assert.Equal(2, opened);
                // The about page's first image downloads in the background. Its texture, once set,
                // is 640 wide.
                TestHost.RunUntil(() => ((RawImage)TestHost.Get(about, "page1Image")).texture != null);
            }
            Assert.Equal(640, ((RawImage)TestHost.Get(about, "page1Image")).texture.width);
            Assert.Equal("Parents' tips", ((SongRecommendUI)TestHost.Get(apps.RecAppView, "AdTemplate")).Name.text);
            Assert.Equal("Counting game", ((RectTransform)TestHost.Get(apps.RecAppView, "AppContent")).GetComponentInChildren<SongRecommendUI>().Name.text);
            Object.Destroy(rest.gameObject);
            Object.Destroy(about.gameObject);
            Object.Destroy(apps.gameObject);
        }

        /// <summary>Opens a new parent area's child profile; the date columns hang from the top of the picker.</summary>
        static PersonCenterPanel OpenProfile()
        {
            var person = TestHost.Panel<PersonCenterPanel>();
            // Three sprites serve as heads for both panels. Three children named 1 to 3 under the
            // head panel each get an image and a toggle.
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
            DatePanel date = person.BabyPanel.DateP;
            // The picker is 600 by 200, and each date column is anchored at (0.5, 1). PickDate's
            // anchored positions then count rows downward from the top.
            date._textPatten.AddComponent<Text>();
            ((RectTransform)date.transform).sizeDelta = new Vector2(600f, 200f);
            foreach (GridLayoutGroup column in new[] { date.YearGrid, date.MonthGrid, date.DayGrid })
            {
                ((RectTransform)column.transform).anchorMin = ((RectTransform)column.transform).anchorMax = new Vector2(0.5f, 1f);
            }
            person.gameObject.SetActive(true);
            Engine.Step();
            person.Open();
            return person;
        }

        /// <summary>Opens the date picker, scrolls to 1 January of the year if one is given, and taps OK.</summary>
        static BabyDataPanel PickDate(PersonCenterPanel person, int year = 0)
        {
            person.PortraitBtn.onClick.Invoke();
            Engine.Step();
            DatePanel date = person.BabyPanel.DateP;
            person.BabyPanel.ChooseDate();
            Engine.Run(0.1f);
            if (year > 0)
            {
                // Rows are 80 units apart, so a column scrolled to row n sits at n * 80. If
                // StartYear were 2020, the year 2023 would put the year column at 3 * 80 = 240,
                // while month and day stay at row 0.
                foreach (var (column, row) in new[] { (date.YearGrid, year - date.StartYear), (date.MonthGrid, 0), (date.DayGrid, 0) })
                {
                    ((RectTransform)column.transform).anchoredPosition = new Vector2(0f, row * 80f);
                }
                Engine.Run(0.1f);
            }
            date.OkBtn.onClick.Invoke();
            return person.BabyPanel;
        }

        [Fact]
        public void ChildProfileSavesABirthdayAndAHeadAndShowsTheAgeTheHeadAndAChosenPhoto()
        {
            TestHost.Game();
            // Deleting BabyData starts the profile without a saved birthday.
            PlayerPrefs.DeleteKey("BabyData");
            PersonCenterPanel person = OpenProfile();
            // Picks 1 January 2023, selects the third head and saves both. BabyDataList[1] then
            // reads 2023-1-1, and the portrait shows the third sprite.
            BabyDataPanel baby = PickDate(person, 2023);
            baby.PortraitBtn.onClick.Invoke();
            baby.HeadPanel.transform.GetChild(2).GetComponent<Toggle>().isOn = true;
            baby.SaveHeadBtn.onClick.Invoke();
            baby.SaveBtn.onClick.Invoke();

            Assert.Equal("2023-1-1", ProxyPlayer.Instance.BabyDataList[1]);
            Assert.Matches("^\\d+岁(\\d+个月)?$", person.AgeBtn.GetComponentInChildren<Text>(true).text);
            Assert.True(person.AgeBtn.gameObject.activeSelf);
            Assert.Same(person.HeadList[2], person.PortraitImg.sprite);

            // Choosing a photo through GetPicBtn gives the head a texture 1 pixel wide after
            // engine time.
            person.PortraitBtn.onClick.Invoke();
            baby.GetPicBtn.onClick.Invoke();
            Engine.Run(0.1f);
            Assert.Equal(1, baby.Head.sprite.texture.width);
            Object.Destroy(person.gameObject);

            // A new panel shows the saved age. OK on an unscrolled picker followed by a save
            // leaves the birthday at 2023-1-1.
            person = OpenProfile();
            Assert.Matches("^\\d+岁(\\d+个月)?$", person.AgeBtn.GetComponentInChildren<Text>(true).text);
            PickDate(person).SaveBtn.onClick.Invoke();
            Assert.Equal("2023-1-1", ProxyPlayer.Instance.BabyDataList[1]);

            DatePanel date = person.BabyPanel.DateP;
            int results = 0;
            person.PortraitBtn.onClick.Invoke();
            // The picker opened directly must build one year cell per year entry and one stored
            // month position per month. OK must call the result callback exactly once.
            date.Open((year, month, day) => results++);
            Engine.Run(0.1f);
            Assert.Equal(((List<string>)TestHost.Get(date, "_yearList")).Count, date.YearGrid.transform.childCount);
            Assert.Equal(((List<string>)TestHost.Get(date, "_monthList")).Count, ((List<int>)TestHost.Get(date, "_initMonthLocal")).Count);
            date.OkBtn.onClick.Invoke();
            Assert.Equal(1, results);
            Object.Destroy(person.gameObject);
        }
    }
}

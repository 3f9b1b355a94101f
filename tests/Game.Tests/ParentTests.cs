using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

namespace Game.Tests
{
    /// <summary>The parent area's panels: the child profile.</summary>
    public class ParentTests
    {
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

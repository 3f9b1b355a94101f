/*
 * Lazily created singleton that builds the game's data tables (shapes, goods, characters, shelves,
 * packages, scores, cards) one per step inside a coroutine, then exposes each through a read-only
 * property. Run WaitParseXml to completion before reading the properties, since each returns null
 * until its table has been built.
 */
using UnityEngine;
using UnityFramework;
using System.Collections;

namespace UnityFramework
{
    public class XmlManager : ISingleton
    {
        private static XmlManager _instance;

        private ShapeXToData _shapeData;
        private GoodsXToData _goodsData;
        private CharacterXToData _charData;
        private ShelvesXToData _shelvesData;
        private PackageXToData _packageData;
        private ScoreXToData _scoreData;
        private CardXToData _cardData;

        public static XmlManager Instance
        {
            get
            {
                // Created only on first access, and OnSingletonInit runs once right after. The
                // private constructor makes this the only way to get an instance.
                if (_instance == null)
                {
                    _instance = new XmlManager();
                    _instance.OnSingletonInit();
                }
                return _instance;
            }
        }

        private XmlManager()
        {
        }


        public void OnSingletonInit()
        {
        }


        /// <summary>
        /// Meant to run as a coroutine. Each table is constructed, then it waits one fixed update
        /// before reporting progress, which spreads the work across frames. progress must not be
        /// null, because it is invoked without a check.
        /// </summary>
        public IEnumerator WaitParseXml(Callback<float> progress)
        {
            float count = 7;
            int progressVal = 0;

            _shapeData = new ShapeXToData();
            yield return new WaitForFixedUpdate();
            progress(++progressVal / count);
            _goodsData = new GoodsXToData();
            yield return new WaitForFixedUpdate();
            progress(++progressVal / count);
            _charData = new CharacterXToData();
            yield return new WaitForFixedUpdate();
            progress(++progressVal / count);
            _shelvesData = new ShelvesXToData();
            yield return new WaitForFixedUpdate();
            progress(++progressVal / count);
            _packageData = new PackageXToData();
            yield return new WaitForFixedUpdate();
            progress(++progressVal / count);
            _scoreData = new ScoreXToData();
            yield return new WaitForFixedUpdate();
            progress(++progressVal / count);
            _cardData = new CardXToData();
            yield return new WaitForFixedUpdate();
            progress(++progressVal / count);
            // A closing report of 1 signals that all seven tables are built.
            progress(1);

            yield return null;
        }


        public ShapeXToData ShapeData
        {
            get
            {
                return _shapeData;
            }
        }

        public GoodsXToData GoodsData
        {
            get
            {
                return _goodsData;
            }
        }

        public CharacterXToData CharData
        {
            get
            {
                return _charData;
            }
        }

        public ShelvesXToData ShelvesData
        {
            get
            {
                return _shelvesData;
            }
        }

        public PackageXToData PackageData
        {
            get
            {
                return _packageData;
            }
        }

        public ScoreXToData ScoreData
        {
            get
            {
                return _scoreData;
            }
        }
        public CardXToData CardData
        {
            get
            {
                return _cardData;
            }
        }
    }
}

// Texts: the translated texts of the database and maps, one row per key with its text in each language in the
// order of Program.Languages (eng ita rus spa ger cn); "\n" separates the lines (the words) of an entry.
// Event_Dictionary: the key is the English text of a message line or choice (Game_Message.add_texts looks it up).
// Item_Dictionary: keys IT_<id>, WE_<id>, AR_<id>. QuestLog: the quest key, then its title and step texts.
using System.Collections.Generic;

namespace ContentBuilder
{
    /// <summary>
    /// Each row holds its key at index 0 and then one text per language, in the order of
    /// Program.Languages. Both Of and All read language l from column 1 + l, so every row needs 1 +
    /// Languages.Length cells (seven for the six languages). A new language means a new column in
    /// every row of every table.
    /// </summary>
    static class Texts
    {
        /// <summary>
        /// The key column repeats the English column because the key must match, character for
        /// character, the string a Maps event passes to Text or to a 102 choice. For example,
        /// Map001's Greeter shows "Welcome to the village!" and offers the choices "Yes" and "No",
        /// and each of those has a row here.
        /// </summary>
        public static readonly string[][] Events =
        {
            new[] { "Welcome to the village!", "Welcome to the village!", "Benvenuto al villaggio!", "Добро пожаловать в деревню!", "¡Bienvenido al pueblo!", "Willkommen im Dorf!", "欢迎来到村庄！" },
            new[] { "Do you like it here?", "Do you like it here?", "Ti piace qui?", "Тебе здесь нравится?", "¿Te gusta este lugar?", "Gefällt es dir hier?", "你喜欢这里吗？" },
            new[] { "Yes", "Yes", "Sì", "Да", "Sí", "Ja", "是" },
            new[] { "No", "No", "No", "Нет", "No", "Nein", "不" },
            new[] { "Glad to hear it!", "Glad to hear it!", "Mi fa piacere!", "Рад это слышать!", "¡Me alegra oírlo!", "Das freut mich!", "很高兴听到这个！" },
            new[] { "Too bad.", "Too bad.", "Peccato.", "Жаль.", "Qué pena.", "Schade.", "太遗憾了。" },
            new[] { "Take this potion and some gold.", "Take this potion and some gold.", "Prendi questa pozione e un po' d'oro.", "Возьми это зелье и немного золота.", "Toma esta poción y algo de oro.", "Nimm diesen Trank und etwas Gold.", "拿着这瓶药水和一些金币。" },
            new[] { "I have nothing more for you.", "I have nothing more for you.", "Non ho altro per te.", "Мне больше нечего тебе дать.", "No tengo nada más para ti.", "Ich habe nichts mehr für dich.", "我没有别的东西给你了。" },
            new[] { "You pull the lever.", "You pull the lever.", "Tiri la leva.", "Ты тянешь рычаг.", "Tiras de la palanca.", "Du ziehst den Hebel.", "你拉下了拉杆。" },
            new[] { "The lever is down.", "The lever is down.", "La leva è abbassata.", "Рычаг опущен.", "La palanca está bajada.", "Der Hebel ist unten.", "拉杆已经拉下。" },
            new[] { "The gate is closed.", "The gate is closed.", "Il cancello è chiuso.", "Ворота закрыты.", "La puerta está cerrada.", "Das Tor ist geschlossen.", "大门关着。" },
            new[] { "The gate is open.", "The gate is open.", "Il cancello è aperto.", "Ворота открыты.", "La puerta está abierta.", "Das Tor ist offen.", "大门开着。" },
            new[] { "Welcome to my shop!", "Welcome to my shop!", "Benvenuto nel mio negozio!", "Добро пожаловать в мою лавку!", "¡Bienvenido a mi tienda!", "Willkommen in meinem Laden!", "欢迎光临我的商店！" },
            new[] { "Grr! Fight me!", "Grr! Fight me!", "Grr! Combatti!", "Ррр! Сразись со мной!", "¡Grr! ¡Lucha conmigo!", "Grr! Kämpfe!", "吼！来战斗吧！" },
            new[] { "You won!", "You won!", "Hai vinto!", "Ты победил!", "¡Has ganado!", "Du hast gewonnen!", "你赢了！" },
            new[] { "You ran away.", "You ran away.", "Sei scappato.", "Ты сбежал.", "Has huido.", "Du bist geflohen.", "你逃跑了。" },
            new[] { "You lost...", "You lost...", "Hai perso...", "Ты проиграл...", "Has perdido...", "Du hast verloren...", "你输了……" },
            new[] { "Please find my lost ring!", "Please find my lost ring!", "Ti prego, trova il mio anello perduto!", "Пожалуйста, найди моё потерянное кольцо!", "¡Por favor, encuentra mi anillo perdido!", "Bitte finde meinen verlorenen Ring!", "请帮我找回丢失的戒指！" },
            new[] { "You found it! Thank you!", "You found it! Thank you!", "L'hai trovato! Grazie!", "Ты нашёл его! Спасибо!", "¡Lo encontraste! ¡Gracias!", "Du hast ihn gefunden! Danke!", "你找到了！谢谢你！" },
            new[] { "Thanks again.", "Thanks again.", "Grazie ancora.", "Ещё раз спасибо.", "Gracias de nuevo.", "Nochmals danke.", "再次感谢。" },
            new[] { "The monsters will show you no mercy. Take care!", "The monsters will show you no mercy. Take care!", "I mostri non avranno pietà di te. Stai attento!", "Монстры не пощадят тебя. Будь осторожен!", "Los monstruos no tendrán piedad de ti. ¡Ten cuidado!", "Die Monster werden dich nicht schonen. Pass auf!", "怪物们不会对你手下留情。小心！" },
            new[] { "The monsters here are no match for you.", "The monsters here are no match for you.", "I mostri qui non sono alla tua altezza.", "Здешние монстры тебе не соперники.", "Los monstruos de aquí no son rival para ti.", "Die Monster hier sind dir nicht gewachsen.", "这里的怪物不是你的对手。" },
            new[] { "The way on is for the full game.", "The way on is for the full game.", "La strada oltre è per il gioco completo.", "Дальше путь открыт только в полной версии игры.", "El camino sigue en el juego completo.", "Der Weg weiter ist dem Vollspiel vorbehalten.", "前方的道路只在完整版游戏中开放。" },
            new[] { "The road is open. Safe travels!", "The road is open. Safe travels!", "La strada è aperta. Buon viaggio!", "Дорога открыта. Счастливого пути!", "El camino está abierto. ¡Buen viaje!", "Der Weg ist frei. Gute Reise!", "道路畅通。一路平安！" },
            new[] { "Monsters roam this field.", "Monsters roam this field.", "I mostri vagano per questo campo.", "По этому полю бродят монстры.", "Los monstruos vagan por este campo.", "Monster streifen über dieses Feld.", "怪物在这片原野上游荡。" },
            new[] { "You feel rested.", "You feel rested.", "Ti senti riposato.", "Ты чувствуешь себя отдохнувшим.", "Te sientes descansado.", "Du fühlst dich erholt.", "你感觉休息好了。" },
        };

        /// <summary>
        /// Each key is a prefix and a database id. For example, IT_1 is the Potion that Map001's
        /// event 2 gives with Cmd(126, 0, 1, 0, 0, 2). A name with spaces, such as "Phoenix
        /// Feather", stays a single entry, because Of splits only on '\n'.
        /// </summary>
        public static readonly string[][] ItemNames =
        {
            new[] { "IT_1", "Potion", "Pozione", "Зелье", "Poción", "Trank", "药水" },
            new[] { "IT_2", "Ether", "Etere", "Эфир", "Éter", "Äther", "以太" },
            new[] { "IT_3", "Antidote", "Antidoto", "Противоядие", "Antídoto", "Gegengift", "解毒剂" },
            new[] { "IT_4", "Phoenix Feather", "Piuma di fenice", "Перо феникса", "Pluma de fénix", "Phönixfeder", "凤凰之羽" },
            new[] { "WE_1", "Sword", "Spada", "Меч", "Espada", "Schwert", "剑" },
            new[] { "WE_2", "Staff", "Bastone", "Посох", "Bastón", "Stab", "法杖" },
            new[] { "WE_3", "Bow", "Arco", "Лук", "Arco", "Bogen", "弓" },
            new[] { "AR_1", "Leather Shield", "Scudo di cuoio", "Кожаный щит", "Escudo de cuero", "Lederschild", "皮盾" },
            new[] { "AR_2", "Cap", "Berretto", "Шапка", "Gorro", "Kappe", "帽子" },
            new[] { "AR_3", "Leather Armor", "Armatura di cuoio", "Кожаная броня", "Armadura de cuero", "Lederrüstung", "皮甲" },
            new[] { "AR_4", "Ring", "Anello", "Кольцо", "Anillo", "Ring", "戒指" },
        };

        /// <summary>
        /// A cell packs the title and the step texts into one string separated by "\n". After Of
        /// splits the English Q_LostRing cell, index 0 is "The lost ring" and indexes 1 and 2 are
        /// the two step lines. Map001's quest giver names this same key in its log_start_quest and
        /// log_add_quest calls.
        /// </summary>
        public static readonly string[][] Quests =
        {
            new[] { "Q_LostRing",
                "The lost ring\nAn old woman lost her ring.\nThe ring is back with its owner.",
                "L'anello perduto\nUna vecchia ha perso il suo anello.\nL'anello è tornato alla sua padrona.",
                "Потерянное кольцо\nСтарушка потеряла кольцо.\nКольцо вернулось к хозяйке.",
                "El anillo perdido\nUna anciana perdió su anillo.\nEl anillo ha vuelto a su dueña.",
                "Der verlorene Ring\nEine alte Frau hat ihren Ring verloren.\nDer Ring ist wieder bei seiner Besitzerin.",
                "丢失的戒指\n一位老妇人丢失了她的戒指。\n戒指回到了主人手中。" },
        };

        // Sidequests: the key (its English name), then its description and its levels as Sidequest_Factory reads
        // them ("kill <count> <enemy or tag> to gain: <count> gold|<item>"), the levels in English in every language.
        public static readonly string[][] Sidequests =
        {
            new[] { "Slime hunt",
                "Slimes plague the field.\nkill 2 slime to gain: 30 gold\nkill 4 slime to gain: 1 potion",
                "Gli slime infestano il campo.\nkill 2 slime to gain: 30 gold\nkill 4 slime to gain: 1 potion",
                "Слизни заполонили поле.\nkill 2 slime to gain: 30 gold\nkill 4 slime to gain: 1 potion",
                "Los slimes plagan el campo.\nkill 2 slime to gain: 30 gold\nkill 4 slime to gain: 1 potion",
                "Schleime plagen das Feld.\nkill 2 slime to gain: 30 gold\nkill 4 slime to gain: 1 potion",
                "史莱姆在田野里肆虐。\nkill 2 slime to gain: 30 gold\nkill 4 slime to gain: 1 potion" },
        };

        /// <summary>The entries of a table in language number l.</summary>
        public static List<KeyValuePair<string, string[]>> Of(string[][] table, int l)
        {
            // A new list is built on each call and keeps the table's row order. Rows with the same
            // key are not merged, so both pairs come back. An empty table gives an empty list.
            List<KeyValuePair<string, string[]>> entries = new List<KeyValuePair<string, string[]>>();
            // For example, Of(ItemNames, 1) reads row[2] of the IT_1 row, so the pair is ("IT_1",
            // ["Pozione"]). A text with no '\n' becomes a one-element array, and an empty text
            // becomes one empty string. If l goes past the last language column, the row access
            // throws IndexOutOfRangeException.
            foreach (string[] row in table)
                entries.Add(new KeyValuePair<string, string[]>(row[0], row[1 + l].Split('\n')));
            return entries;
        }

        /// <summary>Every text of language number l (for the font's characters).</summary>
        public static IEnumerable<string> All(int l)
        {
            // The method yields lazily, so the tables are read only as the caller enumerates. It
            // returns whole cells unsplit, including their '\n', and never the key column. A
            // character that appears only in a key, such as the '_' in Q_LostRing, is therefore
            // not produced. The Sidequests cells carry their English level lines in every
            // language, so Latin letters reach the cn set as well.
            foreach (string[][] table in new[] { Events, ItemNames, Quests, Sidequests })
                foreach (string[] row in table)
                    yield return row[1 + l];
        }
    }
}

/*
 * Holds each localized message as a static Hashtable keyed by language code, "en" for English and
 * "ja" for Japanese, with the text as value. A caller reads a message by indexing a table with a
 * code; Hashtable returns null for an absent key, so any other code yields null, not a fallback.
 * The tables are public, mutable and shared by every caller. Nothing here picks a language or
 * fills placeholder tokens.
 */
using UnityEngine; 
using System.Collections; 
 
public class WordManager : MonoBehaviour { 
	/// <summary>
	/// Tells the player that a cooperative shipment was taken by someone else first.
	/// </summary>
	public static Hashtable W2 = new Hashtable(){ 
		{ "en", "Too late, it has already been taken. Try your luck again next time!" }, 
		{ "ja", "この協力運送は既に誰かにとられてしまったようですね。次回こそとりにいきましょう。" } 
	}; 
 
	/// <summary>
	/// Asks whether to arrive at once; the Japanese text adds a line about fastening seatbelts that
	/// the English lacks.
	/// </summary>
	public static Hashtable W4 = new Hashtable(){ 
		{ "en", "Do you want to get there at once?" }, 
		{ "ja", "すぐに到着したいですか?了解です。シートベルトをしめてください。" } 
	}; 
 
	/// <summary>
	/// Confirmation before cancelling a shipment.
	/// </summary>
	public static Hashtable W5 = new Hashtable(){ 
		{ "en", "Do you want to cancel this shipment?" }, 
		{ "ja", "この運送をキャンセルしますか？" } 
	}; 
 
	/// <summary>
	/// Prompt to choose a partner for a help request; W88 carries a shorter variant.
	/// </summary>
	public static Hashtable W7 = new Hashtable(){ 
		{ "en", "Select a partner from your list to request help" }, 
		{ "ja", "パートナーリストから協力依頼の相手を選んでください。" } 
	}; 
 
	/// <summary>
	/// Confirms that a help request was sent.
	/// </summary>
	public static Hashtable W8 = new Hashtable(){ 
		{ "en", "Good! Your request has been successfully sent" }, 
		{ "ja", "協力依頼は送信されました。" } 
	}; 
 
	/// <summary>
	/// W9, W11, W14, W63 and W78 all concern Cash expiry, with differing periods: one week here,
	/// two weeks in W63 and W78, and 180 days or six months in W14.
	/// </summary>
	public static Hashtable W9 = new Hashtable(){ 
		{ "en", "Check the date of expiration of your Cash" }, 
		{ "ja", "失効されるCashをチェックする。" } 
	}; 
 
	public static Hashtable W11 = new Hashtable(){ 
		{ "en", "Cash to expire within a week" }, 
		{ "ja", "1週間で失効されるCash" } 
	}; 
 
	/// <summary>
	/// Points to the terms of service; W14's Japanese text repeats this sentence.
	/// </summary>
	public static Hashtable W12 = new Hashtable(){ 
		{ "en", "For further details, please check the 'Terms of service'" }, 
		{ "ja", "詳細は利用規約をご覧ください" } 
	}; 
 
	/// <summary>
	/// Offer to buy gas; W26 is the variant for running out.
	/// </summary>
	public static Hashtable W13 = new Hashtable(){ 
		{ "en", "Wanna buy some gas?" }, 
		{ "ja", "ガソリンを買いますか?" } 
	}; 
 
	/// <summary>
	/// The English gives 180 days while the Japanese gives six months.
	/// </summary>
	public static Hashtable W14 = new Hashtable(){ 
		{ "en", "Cash expires after 180 days if you don't redeem for any item" }, 
		{ "ja", "Cashはアイテムに交換しないと6か月で失効されます。詳細は利用規約をご覧ください。" } 
	}; 
 
	/// <summary>
	/// W15 asks to raise a city's rank and W16 announces the level-up.
	/// </summary>
	public static Hashtable W15 = new Hashtable(){ 
		{ "en", "Do you want to raise this city's rank?" }, 
		{ "ja", "この都市のレベルを上げますか？" } 
	}; 
 
	public static Hashtable W16 = new Hashtable(){ 
		{ "en", "The city has leveled up! " }, 
		{ "ja", "都市のレベルが上がりました！" } 
	}; 
 
	/// <summary>
	/// Shown when the partner list is empty, offering to invite friends.
	/// </summary>
	public static Hashtable W17 = new Hashtable(){ 
		{ "en", "You don’t have any partners. Why don't you invite your friends?" }, 
		{ "ja", "パートナーが1人もいません。友達を招待しますか？" } 
	}; 
 
	/// <summary>
	/// The {replace} token sits at the end in English and at the start in Japanese, so a caller
	/// must substitute it in place rather than append a value.
	/// </summary>
	public static Hashtable W25 = new Hashtable(){ 
		{ "en", "You got {replace}" }, 
		{ "ja", "{replace}を獲得しました。" } 
	}; 
 
	public static Hashtable W26 = new Hashtable(){ 
		{ "en", "Looks like you're out of gas, do you want to refill your gas?" }, 
		{ "ja", "ガソリンが足りないようです。追加しますか？" } 
	}; 
 
	/// <summary>
	/// W27 and W28 report too few Coins or Cash; only W28 offers a purchase.
	/// </summary>
	public static Hashtable W27 = new Hashtable(){ 
		{ "en", "Looks like you need more Coins!" }, 
		{ "ja", "Coinがもっと必要なようです。" } 
	}; 
 
	public static Hashtable W28 = new Hashtable(){ 
		{ "en", "Looks like you need more Cash! Want to get more?" }, 
		{ "ja", "Cashがもっと必要なようです。追加購入しますか？" } 
	}; 
 
	/// <summary>
	/// Broken-truck prompt offering a purchase; W97 instead points to the garage.
	/// </summary>
	public static Hashtable W30 = new Hashtable(){ 
		{ "en", "Oh no.Your truck seems to have broken.Buy a new one?" }, 
		{ "ja", "トラックが壊れました。新しいトラックを買いますか？" } 
	}; 
 
	public static Hashtable W31 = new Hashtable(){ 
		{ "en", "Wait! The last cargo is currently getting shipped" }, 
		{ "ja", "今最後の貨物を運んでいます。" } 
	}; 
 
	public static Hashtable W32 = new Hashtable(){ 
		{ "en", "Too bad.You don't have any decorations" }, 
		{ "ja", "デコレーションが1つもありません。" } 
	}; 
 
	/// <summary>
	/// Warns that a web browser will open to show details.
	/// </summary>
	public static Hashtable W33 = new Hashtable(){ 
		{ "en", "To show the details, your web browser will be launched" }, 
		{ "ja", "詳細を見るには、ブラウザが立ち上がります。" } 
	}; 
 
	/// <summary>
	/// W34 through W37 announce unlocks: an expansion requirement, area growth, a special
	/// decoration and a new truck.
	/// </summary>
	public static Hashtable W34 = new Hashtable(){ 
		{ "en", "You need to complete Expansion Quest to unlock!" }, 
		{ "ja", "expansion questをクリアしてロック解除しよう" } 
	}; 
 
	public static Hashtable W35 = new Hashtable(){ 
		{ "en", "Your business area has expanded" }, 
		{ "ja", "ビジネスエリアが拡大されました" } 
	}; 
 
	public static Hashtable W36 = new Hashtable(){ 
		{ "en", "A special decoration has been built" }, 
		{ "ja", "特殊デコが建設されました" } 
	}; 
 
	public static Hashtable W37 = new Hashtable(){ 
		{ "en", "A new truck is now available" }, 
		{ "ja", "新しいトラックが使えるようになりました" } 
	}; 
 
	/// <summary>
	/// W38 through W42 are yes/no confirmations before declining or removing something.
	/// </summary>
	public static Hashtable W38 = new Hashtable(){ 
		{ "en", "Ignore this gift?" }, 
		{ "ja", "ギフトの受取を断りますか？" } 
	}; 
 
	public static Hashtable W39 = new Hashtable(){ 
		{ "en", "Ignore this request?" }, 
		{ "ja", "パートナー申請を断りますか？" } 
	}; 
 
	public static Hashtable W40 = new Hashtable(){ 
		{ "en", "Ignore this invitation?" }, 
		{ "ja", "パートナー招待を断りますか？" } 
	}; 
 
	public static Hashtable W41 = new Hashtable(){ 
		{ "en", "Delete this decoration?" }, 
		{ "ja", "デコレーションを削除しますか？" } 
	}; 
 
	public static Hashtable W42 = new Hashtable(){ 
		{ "en", "Sell this truck?" }, 
		{ "ja", "トラックを売却しますか？" } 
	}; 
 
	/// <summary>
	/// W43 through W45 explain switching to train, plane or boat at a station, airport or port.
	/// </summary>
	public static Hashtable W43 = new Hashtable(){ 
		{ "en", "Your shipment can be carried by train when going through a station" }, 
		{ "ja", "駅を通過すると電車で運ぶことができます。" } 
	}; 
 
	public static Hashtable W44 = new Hashtable(){ 
		{ "en", "Your shipment can be carried by plane when going through an airport" }, 
		{ "ja", "空港を通過すると飛行機で運ぶことができます。" } 
	}; 
 
	public static Hashtable W45 = new Hashtable(){ 
		{ "en", "Your shipment can be carried by boat when going through a port" }, 
		{ "ja", "港を通過すると船で運ぶことができます。" } 
	}; 
 
	public static Hashtable W46 = new Hashtable(){ 
		{ "en", "The shipment starts from your branch office" }, 
		{ "ja", "運送は支社から開始します。" } 
	}; 
 
	/// <summary>
	/// W47 and W48 relate to Help Tickets: too few, and a partner accepting a request.
	/// </summary>
	public static Hashtable W47 = new Hashtable(){ 
		{ "en", "Whoops, you don't have enough Help Tickets" }, 
		{ "ja", "ヘルプチケットが足りません。" } 
	}; 
 
	public static Hashtable W48 = new Hashtable(){ 
		{ "en", "Someone has just accepted your request. Claim your reward now!" }, 
		{ "ja", "パートナーがヘルプチケットに応答してくれたようです。" } 
	}; 
 
	/// <summary>
	/// W49 and W50 cover logging out and needing a login; the Japanese names a social networking
	/// service.
	/// </summary>
	public static Hashtable W49 = new Hashtable(){ 
		{ "en", "Do you want to log out?" }, 
		{ "ja", "ソーシャルネットワークサービスからログアウトしますか？" } 
	}; 
 
	public static Hashtable W50 = new Hashtable(){ 
		{ "en", "You need to log in." }, 
		{ "ja", "ソーシャルネットワークサービスにログインが必要です。" } 
	}; 
 
	/// <summary>
	/// The Japanese limits gifts to one per day for the same person; the English omits the
	/// recipient.
	/// </summary>
	public static Hashtable W60 = new Hashtable(){ 
		{ "en", "You can send 1 gift a day" }, 
		{ "ja", "同じ人に送れるギフトは1日に1回までです。" } 
	}; 
 
	public static Hashtable W61 = new Hashtable(){ 
		{ "en", "Do you want to clear this Partner Quest with Cash?" }, 
		{ "ja", "Cashを使ってパートナークエストをクリアしますか？" } 
	}; 
 
	public static Hashtable W62 = new Hashtable(){ 
		{ "en", "You don't have any truck. Buy one?" }, 
		{ "ja", "トラックがありません。新しく購入しますか？" } 
	}; 
 
	public static Hashtable W63 = new Hashtable(){ 
		{ "en", "Be careful! Some of your Cash will expire in 2 weeks" }, 
		{ "ja", "ご注意ください。2週間後に有効期限が切れるCashがあります。" } 
	}; 
 
	/// <summary>
	/// W64 and W74 report one arrival; W65 reports several, and only its English text has a
	/// {replace} count, so substitution changes the English alone.
	/// </summary>
	public static Hashtable W64 = new Hashtable(){ 
		{ "en", "One of your shipments has reached its destination" }, 
		{ "ja", "トラックが目的地に到着したようです。" } 
	}; 
 
	public static Hashtable W65 = new Hashtable(){ 
		{ "en", "{replace} shipments have reached their destination" }, 
		{ "ja", "トラックが目的地に到着したようです。" } 
	}; 
 
	/// <summary>
	/// Shown when the load exceeds the truck's maximum.
	/// </summary>
	public static Hashtable W66 = new Hashtable(){ 
		{ "en", "Whoops! You can't load more than than the truck's MAX LOAD" }, 
		{ "ja", "このトラックに積める最大積載量を超えているようです。" } 
	}; 
 
	public static Hashtable W67 = new Hashtable(){ 
		{ "en", "Your email address has been modified" }, 
		{ "ja", "メールアドレスの変更が完了しました" } 
	}; 
 
	public static Hashtable W68 = new Hashtable(){ 
		{ "en", "This truck's speed is already up." }, 
		{ "ja", "既にスピードアップ中です。" } 
	}; 
 
	/// <summary>
	/// The braced list of stores in the English text is literal text, not one of the {replace} or
	/// {name} tokens.
	/// </summary>
	public static Hashtable W69 = new Hashtable(){ 
		{ "en", "A new version of GO GO CARGO is out! Update now at {Android market, App store}." }, 
		{ "ja", "GO GO CARGOのバージョンが新しくなりました。新しいファイルをインストールしてください。" } 
	}; 
 
	/// <summary>
	/// W70 and W90 through W94 report connection or session problems and ask the player to
	/// reconnect, log in again or relaunch.
	/// </summary>
	public static Hashtable W70 = new Hashtable(){ 
		{ "en", "Your GO GO CARGO is out of sync, please tap 'ok' to reconnect" }, 
		{ "ja", "アプリケーションがサーバが通信できなくなりました。OKをタップして再接続してください。" } 
	}; 
 
	public static Hashtable W71 = new Hashtable(){ 
		{ "en", "Whoops, you have already sent partner request to this user." }, 
		{ "ja", "そのユーザーには既にパートナー申請を送っています。" } 
	}; 
 
	/// <summary>
	/// W72 and W73 hold identical text in both languages.
	/// </summary>
	public static Hashtable W72 = new Hashtable(){ 
		{ "en", "My business in GO GO CARGO successfully got even larger and will continue to grow!" }, 
		{ "ja", "GO GO CARGOでさらにビジネス拡大に成功しました。もっと拡大するぞ！" } 
	}; 
 
	public static Hashtable W73 = new Hashtable(){ 
		{ "en", "My business in GO GO CARGO successfully got even larger and will continue to grow!" }, 
		{ "ja", "GO GO CARGOでさらにビジネス拡大に成功しました。もっと拡大するぞ！" } 
	}; 
 
	public static Hashtable W74 = new Hashtable(){ 
		{ "en", "One of your shipments has reached its destination" }, 
		{ "ja", "トラックが目的地に到着しました。" } 
	}; 
 
	/// <summary>
	/// W75 through W81 are short notification titles for cheers, help requests, Cash expiry, gifts
	/// and partner requests.
	/// </summary>
	public static Hashtable W75 = new Hashtable(){ 
		{ "en", "Cheering" }, 
		{ "ja", "応援された" } 
	}; 
 
	public static Hashtable W76 = new Hashtable(){ 
		{ "en", "Partner help requested" }, 
		{ "ja", "協力運送の依頼が届きました" } 
	}; 
 
	public static Hashtable W77 = new Hashtable(){ 
		{ "en", "Partner help accepted" }, 
		{ "ja", "協力運送に応答してくれました" } 
	}; 
 
	public static Hashtable W78 = new Hashtable(){ 
		{ "en", "Your Cash will expire in 2 weeks" }, 
		{ "ja", "Cashがあと2週間で無効になります。" } 
	}; 
 
	/// <summary>
	/// The {name} token appears only in the English text, so a substituted name shows only in
	/// English.
	/// </summary>
	public static Hashtable W79 = new Hashtable(){ 
		{ "en", "Got a gift {name}" }, 
		{ "ja", "ギフトを受取りました。" } 
	}; 
 
	public static Hashtable W80 = new Hashtable(){ 
		{ "en", "You got a partner request" }, 
		{ "ja", "パートナーの申請を受取りました。" } 
	}; 
 
	public static Hashtable W81 = new Hashtable(){ 
		{ "en", "Partner request accepted" }, 
		{ "ja", "パートナー申請が受諾されました。" } 
	}; 
 
	/// <summary>
	/// Assistant greeting addressing the player as president.
	/// </summary>
	public static Hashtable W82 = new Hashtable(){ 
		{ "en", "Let's do our best today as well, President! I shall assist you all through the day." }, 
		{ "ja", "社長、今日も1日頑張りましょう!忙しい社長のためにアシスタントしますね" } 
	}; 
 
	public static Hashtable W83 = new Hashtable(){ 
		{ "en", "And that's one cleared Quest! Please keep going on challenging new Quests!" }, 
		{ "ja", "これで1クエスト終了です。どんどん新しいクエストを受注しましょう！" } 
	}; 
 
	/// <summary>
	/// W84 through W87 ask to buy or unlock a gift or a truck.
	/// </summary>
	public static Hashtable W84 = new Hashtable(){ 
		{ "en", "Buy this gift?" }, 
		{ "ja", "このギフトを購入しますか?" } 
	}; 
 
	public static Hashtable W85 = new Hashtable(){ 
		{ "en", "Unlock this gift?" }, 
		{ "ja", "このギフトをロック解除しますか?" } 
	}; 
 
	public static Hashtable W86 = new Hashtable(){ 
		{ "en", "Buy this truck?" }, 
		{ "ja", "このトラックを購入しますか?" } 
	}; 
 
	public static Hashtable W87 = new Hashtable(){ 
		{ "en", "Unlock this truck?" }, 
		{ "ja", "このトラックをロック解除しますか？" } 
	}; 
 
	public static Hashtable W88 = new Hashtable(){ 
		{ "en", "Select from your partner list to request help" }, 
		{ "ja", "パートナーを選択してください。" } 
	}; 
 
	/// <summary>
	/// Invitation text sent to friends.
	/// </summary>
	public static Hashtable W89 = new Hashtable(){ 
		{ "en", "Hi my friend! Come join me in GO GO CARGO. Let's get to work together!" }, 
		{ "ja", "運送シュミレーションゲーム GO GO CARGOで一緒に運送しよう!" } 
	}; 
 
	public static Hashtable W90 = new Hashtable(){ 
		{ "en", "Someone has logged in with the same account. Please log-in again" }, 
		{ "ja", "別の端末から同じアカウントでログインがありました。もう1度ログインからやり直してください。" } 
	}; 
 
	public static Hashtable W91 = new Hashtable(){ 
		{ "en", "We are unable to connect to the server at this time. Please log-in again" }, 
		{ "ja", "サーバとの接続に失敗しました。もう1度ログインからやり直してください。" } 
	}; 
 
	public static Hashtable W92 = new Hashtable(){ 
		{ "en", "Welcome back sir. We need to log-in again to resume. Let's get back to work!" }, 
		{ "ja", "社長おかえりなさいませ。再開するにはもう一度ログインしないといけません。今日も頑張りましょう!" } 
	}; 
 
	public static Hashtable W93 = new Hashtable(){ 
		{ "en", "This shipment has already reached its destination. We can't perform requested operation." }, 
		{ "ja", "この運送は既に到着しているので、その操作はできません。" } 
	}; 
 
	public static Hashtable W94 = new Hashtable(){ 
		{ "en", "We have failed in connecting to the server. Please check your network settings and try again." }, 
		{ "ja", "アプリを起動できませんでした。ネットワークの設定を確認後、再度アプリを起動してください。" } 
	}; 
 
	/// <summary>
	/// Shown when in-app payment cannot be used.
	/// </summary>
	public static Hashtable W95 = new Hashtable(){ 
		{ "en", "It seems that the online payment service is not activated on your GO GO CARGO." }, 
		{ "ja", "現在、有料アイテム購入に必要な決済機能が使用できません。" } 
	}; 
 
	/// <summary>
	/// Return-time notice that ghosts have appeared, suggesting the ghost truck.
	/// </summary>
	public static Hashtable W96 = new Hashtable(){ 
		{ "en", "Oh no, naughty ghosts is crashing, while you were out. Let's get 'Ghost truck'." }, 
		{ "ja", "社長おかえりなさいませ。ご不在時に、ゴーストが住み着いてしまったようです。ゴーストトラックを呼んで片づけてもらいましょう！" } 
	}; 
 
	public static Hashtable W97 = new Hashtable(){ 
		{ "en", "Oh no. Your truck seems to have broken. You can buy new one from the Office > Garage." }, 
		{ "ja", "トラックが壊れたようです。新しいものをOffice > ガレージで購入できますよ。" } 
	}; 
 
	/// <summary>
	/// Shipping needs at least one cargo loaded.
	/// </summary>
	public static Hashtable W98 = new Hashtable(){ 
		{ "en", "You need to pick up at least 1 cargo to start shipping." }, 
		{ "ja", "最低1つの貨物を積まないと運送を開始できないですよ。" } 
	}; 
 
	/// <summary>
	/// Both languages hold the same English text ending in a colon and a space, so the refunded
	/// amount is expected to follow by concatenation.
	/// </summary>
	public static Hashtable W99 = new Hashtable(){ 
		{ "en", "Your partner ignored your gift. Refunded coins: " }, 
		{ "ja", "Your partner ignored your gift. Refunded coins: " } 
	}; 
	 
	public void Main() {} 
} 

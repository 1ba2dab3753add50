/*
 * Keeps one scene-wide instance that loads a newline-separated NG word list from Resources once
 * and reports whether a string contains any entry. CheckWord loads the list on first use. It then
 * tests the raw text and two stripped copies against each word with a loose culture-aware search,
 * returning on the first hit. IsOnlySpaceOrNullOrEmpty is a static helper for blank input.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class NGWordManager : MonoBehaviour 
{
    const string path = "Text/ngword";
    static public NGWordManager instance = null;

    string[] ngWords = null;

    void Awake()
    {
        // The first Awake claims the instance; a later copy destroys only its own component and
        // leaves its GameObject in place.
        if (instance == null)
            instance = this;
        else
        {
            Destroy(this);
        }

    }

    /// <summary>
    /// テキスト読み込み
    /// </summary>
    public void ReadTextData()
    {
        if (ngWords != null) return;

        var textAsset = Resources.Load(path) as TextAsset;
        ngWords = textAsset.text.Split(new[] { '\n' });
        if( ngWords != null )
        {
            // Each line loses CR, half-width spaces and full-width spaces, so an entry written as
            // "bad word" is stored as "badword"; blank lines become empty strings that CheckWord
            // skips.
            for( int i = 0; i < ngWords.Length; ++i )
            {
                // お試しでLFとCRを消してみる
                ngWords[ i ] = ngWords[ i ].Replace("\r", string.Empty);
                // スペースを消してみる
                ngWords[ i ] = ngWords[ i ].Replace(" ", string.Empty);
                // 全角スペースを消してみる
                ngWords[ i ] = ngWords[ i ].Replace("　", string.Empty);
            }
        }
    }

    //文字列にNGワードが含まれているかどうかを調べる
    public bool CheckWord( string txt )
    {
        //テキスト読み込み
        if( ngWords == null ) ReadTextData();

        // Empty text, or a list that is still null, falls through to false.
        if( ngWords != null && txt != string.Empty )
        {
            var compareInfo = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;

            // 単語だけでなく、文字列に分割出来ない場合（スペルミスや勝手な記号）の対策
            string txtCutSymbol	= System.Text.RegularExpressions.Regex.Replace( txt, @"[\s\W_]+", string.Empty );
            // Example: for "a b-c" the symbol-stripped copy is "abc" and this whitespace-stripped
            // copy is "ab-c"; because stored words have no spaces, spaced-out input can match only
            // through these copies.
            string txtCutSpace	= System.Text.RegularExpressions.Regex.Replace( txt, @"[\s]+", string.Empty );
            System.Globalization.CompareOptions option = System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreKanaType | System.Globalization.CompareOptions.IgnoreWidth | System.Globalization.CompareOptions.IgnoreNonSpace;

            // 改行で分けたデータなんでチェック
            foreach( string ngWord in ngWords )
            {
                // 何故かnullが紛れる
                if( string.IsNullOrEmpty( ngWord ) == true )
                    continue;
                
                // Each check searches for the word inside the text;
                // case, kana type, width and diacritics are ignored.
                if( compareInfo.IndexOf( txt, ngWord, option ) >= 0 )
                {
                    return true;
                }

                if (compareInfo.IndexOf(txtCutSymbol, ngWord, option) >= 0)
                {
                    return true;
                }


                if (compareInfo.IndexOf(txtCutSpace, ngWord, option) >= 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    static public bool IsOnlySpaceOrNullOrEmpty(string text)
    {
        if (!(string.IsNullOrEmpty(text)))
        {
            for (int i = 0; i < text.Length; i++)
            {
                string s = text.Substring(i, 1);
                // Returns false at the first character that is neither a half-width nor a
                // full-width space; null, empty or all-space text reaches the final true.
                if (s != " " && s != "　")
                {
                    return false;
                }
            }
        }

        return true;
    }
}

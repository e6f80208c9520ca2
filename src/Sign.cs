/*
 * Sign item whose Text is shown on a child TextMesh every frame and can be edited in an on-screen
 * text box while the item is in use. Edits are measured with a GUIStyle copied from the TextMesh
 * font, then trimmed so each line fits maxTextSize.x and the whole block fits maxTextSize.y. Text
 * is randomized from a fixed list on spawn and saved under "text".
 */
using System;
using System.Linq;

using UnityEngine;

public class Sign : AbstractItem
{
    private const string REF_TEXT = "mmmmmmmmmmmmmmm";

    public GUISkin GUISkin;
    public string Text = string.Empty;
    private TextMesh textMesh;
    private GUIStyle style;
    private Vector2 maxTextSize = new Vector2(900, 550);

    public override float Height
    {
        get { return 1; }
    }

    public override string Name
    {
        get { return "Sign"; }
    }

    protected override void Start()
    {
        base.Start();

        textMesh = GetComponentInChildren<TextMesh>();
        textMesh.text = Text;
        // This style is used only to measure text, so the limits apply in the sign's own font and
        // size.
        style = new GUIStyle()
        {
            font = textMesh.font,
            fontSize = textMesh.fontSize,
            fontStyle = textMesh.fontStyle
        };
    }

    protected override void Update()
    {
        base.Update();

        textMesh.text = Text;
    }

    public override void Use( Character character )
    {
        UseLock( character );
    }

    private string[] RandomTexts = new string[] 
    {
        "What are you looking at?",
        "Blablabla Mr. Freeman...",
        "SPAAAAAAAACE!!!",
        "It's chilly...",
        "Weather Report:\nToday: Snow\nTomorrow: Snow\nDay After: Snow",
        "...?",
        "Who is SelneTix?",
        "It's time for SignMan!",
        "Math.\nA Concept\nnoone understands.",
        "I hate school.",
        "I'm just a sign.",
        "Hello."
    };

    public override void RandomizeParameters()
    {
        Text = RandomTexts[UnityEngine.Random.Range( 0, RandomTexts.Length )];
        oldText = Text;
    }

    /// <summary>
    /// Tracks the last accepted text so trimming runs only on frames where the text box changed it;
    /// RandomizeParameters and Load set it too.
    /// </summary>
    private string oldText = string.Empty;
    public override void UseOnGUI()
    {
        base.UseOnGUI();

        Screen.showCursor = true;
        Screen.lockCursor = false;
        Vector2 refer = new Vector2( Screen.width / 2f, Screen.height / 2f );
        Rect rect = GetRect( new Rect( 0, 0, 350, 210 ), refer );
        Text = GUI.TextArea( rect, Text, GUISkin.GetStyle( "SignTextBox" ) );
        if ( Text != oldText ) { Text = CheckText( Text ); }
        oldText = Text;
        if ( GUI.Button( GetRect( new Rect( 0, 130, 100, 40 ), refer ), "Close", GUISkin.GetStyle( "SignCloseButton" ) ) )
        {
            // Relocks the cursor before UseRelease ends the editing session.
            Screen.showCursor = false;
            Screen.lockCursor = true;
            UseRelease();
        }
    }

    private Rect GetRect( Rect rect, Vector2 refer )
    {
        // rect.x and rect.y offset the rect's centre from refer; on a 1920x1080 screen, the Close
        // button Rect(0, 130, 100, 40) lands at (910, 650).
        return new Rect( refer.x - rect.width / 2 + rect.x,
                         refer.y - rect.height / 2 + rect.y,
                         rect.width,
                         rect.height );
    }

    private string CheckText( string text )
    {
        string[] lines = text.Split( '\n' );

        for ( int i = 0; i < lines.Length; i++ )
        {
            lines[i] = TrimLine( lines[i] );
        }

        return TrimLines( lines );
    }

    private string TrimLine( string line )
    {
        string result = line;

        // Removes characters from the end one at a time, remeasuring after each.
        while ( GetSize( result ).x > maxTextSize.x )
        {
            result = result.Substring( 0, result.Length - 1 );
        }

        return result;
    }

    private string TrimLines( string[] lines )
    {
        // Drops whole lines from the bottom until the joined block's measured height fits, so
        // lines already cut to width are either kept whole or removed.
        while ( GetSize( Block(lines) ).y > maxTextSize.y )
        {
            lines = lines.Take( lines.Length - 1 ).ToArray();
        }

        return Block( lines );
    }

    private string Block( string[] lines )
    {
        return string.Join( "\n", lines );
    }

    private Vector2 GetSize( string text )
    {
        return style.CalcSize( new GUIContent( text ) );
    }

    public override JSONObject Save( SavingSystem system )
    {
        JSONObject j = base.Save( system );
        j["text"] = Text;
        return j;
    }

    public override void Load( JSONObject data, SavingSystem system )
    {
        base.Load( data, system );
        // Setting oldText keeps the first GUI frame from treating loaded text as an edit.
        Text = (string)data["text"];
        oldText = Text;
    }

    public override string CreationKey
    {
        get { return "Sign"; }
    }
}

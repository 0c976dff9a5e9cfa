using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace VenomIDE2
{
    /// <summary>
    /// Container lexer for the editor: scans a range into tokens and styles each run, with
    /// #If-disabled regions and text blocks styled specially. Style numbers here index the shared
    /// Scintilla style table.
    /// </summary>
    internal sealed class VenomStyleLexer
    {
        // End of text
        const int EOT = -1;

        /// <summary>
        /// Predefined Scintilla styles
        /// </summary>
        public const int STYLE_DEFAULT = 32;
        /// <summary>
        /// Numbers 32 to 39 are the built-in Scintilla styles, so the language styles below must
        /// stay under 32 to avoid clashing with them.
        /// </summary>
        public const int STYLE_LINENUMBER = 33;
        public const int STYLE_BRACELIGHT = 34;
        public const int STYLE_BRACEBAD = 35;
        public const int STYLE_CONTROLCHAR = 36;
        public const int STYLE_INDENTGUIDE = 37;
        public const int STYLE_CALLTIP = 38;
        public const int STYLE_LASTPREDEFINED = 39;
        public const int STYLE_MAX = 255;

        // List of words for each styling category
        // as in dictionary

        /// <summary>
        /// VSCode styles
        /// </summary>
        internal const int WHITESPACE_STYLE = 0;
        internal const int VENOM_KEYWORD_STYLE = 1;
        internal const int NUMBER_STYLE = 2;
        internal const int SYMBOL_STYLE = 3;
        internal const int VENOM_CLASS_STYLE = 4;
        internal const int COMMENT_STYLE = 5;
        internal const int QUOTE_STYLE = 6;
        internal const int VENOM_MESSAGE_STYLE = 7;
        internal const int USER_SYMBOL_STYLE = 8;
        internal const int HASHIFOFF_STYLE = 9;
        /// <summary>
        /// Left apart from the 0 to 9 group; any new language style must avoid this number as well
        /// as 32 to 39.
        /// </summary>
        internal const int EMBEDDED_TEXT_STYLE = 20;

        // Editor being styled
        private ScintillaNET.Scintilla scintilla;
        private EditorForm editorForm;

        // Text of the range currently being scanned
        private int _rangeStartPos;
        /// <summary>
        /// Offsets into _text, not document positions; add _rangeStartPos to get a document
        /// position.
        /// </summary>
        private int _readpoint;
        private int _startoftoken;
        /// <summary>
        /// Holds only the text of the range being styled, so lookahead such as the TextBlock and
        /// "&gt;&gt;&gt;" searches cannot see past the range end.
        /// </summary>
        private string _text;
        private int _textlength;

        // Range styled by the last styling pass
        private Range OriginalStyleRange;


        public VenomStyleLexer(EditorForm editForm)
        {         
            editorForm = editForm;
            scintilla = editForm.Editor;

            Init();
        }


        /// <summary>
        /// Initialize default style values
        /// </summary>
        public void Init()
        {
      	    // Styling is done by this class
	        scintilla.Lexer = ScintillaNET.Lexer.Container;

	        // Reset all styles to default
	        scintilla.StyleResetDefault();

            // Set global font
            editorForm.SetGlobaFont();

            // Clear all styles
            scintilla.StyleClearAll();

            
            // Styles from the configuration go in after StyleClearAll, otherwise the reset would
            // wipe them.
            ApplyCodeStyles(editorForm.venomIdeMDI.VenomCodeStyleList);

            // Fill the dictionaru with keywords, class names etc.
            initDictionary();

        }


        /// <summary>
        /// Apply a list of VenomCodeStyles to the editor.
        /// </summary>
        /// <param name="VenomCodeStyleList"></param>
        internal void ApplyCodeStyles(List<VenomCodeStyle> VenomCodeStyleList)
        {

            // Get scintilla styles
            var styles = scintilla.Styles;

            // Apply code styles from our configuration
            foreach (VenomCodeStyle codeStyle in VenomCodeStyleList)
            {
                // StyleNumber goes straight to the Scintilla index, so a configured number outside
                // 0 to 255 fails here.
                ScintillaNET.Style scintillaStyle = styles[codeStyle.StyleNumber];
                ApplyStyle(scintillaStyle,codeStyle );               
            }

            // Special styles
            ScintillaNET.Style whitespaceStyle = styles[WHITESPACE_STYLE];

            // White space    
            scintilla.SetWhitespaceForeColor(true, whitespaceStyle.ForeColor);
            scintilla.SetWhitespaceBackColor(true, whitespaceStyle.BackColor);

            // Set colours for the calltip (can't see any other way).
            ScintillaNET.Style calltipStyle = styles[STYLE_CALLTIP];

            // Clone the default style values
            VenomCodeStyle callTipCodeStyle = new VenomCodeStyle
            {
                StyleNumber = STYLE_CALLTIP,
                StyleName = "",
                ForeArgb = styles[STYLE_DEFAULT].ForeColor.ToArgb(),
                BackArgb = styles[STYLE_DEFAULT].BackColor.ToArgb(),
                FontStyle = FontStyle.Regular
                  
            };
    
            // The calltip takes the default colours as they are after the configured list is
            // applied, so it follows a user change to "Default text".
            ApplyStyle(calltipStyle, callTipCodeStyle);
        } 


        /// <summary>
        /// Only colours and bold/italic are copied; the font family and size come from the global
        /// font.
        /// </summary>
        private static void ApplyStyle(ScintillaNET.Style style, VenomCodeStyle vcs)
        {
            style.ForeColor = Color.FromArgb(vcs.ForeArgb);
            style.BackColor = Color.FromArgb(vcs.BackArgb);
            style.Bold = (vcs.FontStyle & FontStyle.Bold) != 0;
            style.Italic = (vcs.FontStyle & FontStyle.Italic) != 0;
        }

        /// <summary>
        /// Create a default user list of styles.
        /// </summary>
        /// <returns></returns>
        internal static List<VenomCodeStyle> DefaultCodeStyleList()
        {
            List<VenomCodeStyle> DefaultStyleList = new List<VenomCodeStyle>();

            DefaultStyleList.Add(new VenomCodeStyle("Default text", STYLE_DEFAULT, Color.Black, FontStyle.Regular));

            // Numbers
            DefaultStyleList.Add(new VenomCodeStyle("Numbers", NUMBER_STYLE,
                Color.Red, FontStyle.Regular));

            // Venom keywords
            DefaultStyleList.Add(new VenomCodeStyle("Venom Keywords", VENOM_KEYWORD_STYLE,
                Color.Blue, FontStyle.Bold));

            // symbols
            DefaultStyleList.Add(new VenomCodeStyle("Symbols", SYMBOL_STYLE,
                Color.Blue, FontStyle.Bold));

            // classes
            DefaultStyleList.Add(new VenomCodeStyle("Classes", VENOM_CLASS_STYLE,
                Color.OrangeRed, FontStyle.Bold | FontStyle.Italic));

            // messages
            DefaultStyleList.Add(new VenomCodeStyle("Messages", VENOM_MESSAGE_STYLE,
                Color.OrangeRed, FontStyle.Bold));

            // User symbols
            DefaultStyleList.Add(new VenomCodeStyle("User symbols", USER_SYMBOL_STYLE,
                Color.Brown, FontStyle.Bold));



            // Quoted string
            DefaultStyleList.Add(new VenomCodeStyle("Quoted text", QUOTE_STYLE,
                Color.Gray, FontStyle.Regular));

            // Embedded text            
            DefaultStyleList.Add(new VenomCodeStyle("Embedded text", EMBEDDED_TEXT_STYLE,
                Color.Black, FontStyle.Regular));
            // This patches the item just added, so it must stay right after the "Embedded text"
            // Add.
            DefaultStyleList[DefaultStyleList.Count - 1].BackArgb = Color.FromArgb(245, 245, 245).ToArgb();

            // Comments
            DefaultStyleList.Add(new VenomCodeStyle("Comments", COMMENT_STYLE,
                Color.Green, FontStyle.Italic));

            // Whitespace
            DefaultStyleList.Add(new VenomCodeStyle("Whitespace (when visible)", WHITESPACE_STYLE,
                Color.Gray, FontStyle.Regular));

             // Style for "disabled" text in a #If directive not in effect
            DefaultStyleList.Add(new VenomCodeStyle("#If disabled region", HASHIFOFF_STYLE,
                Color.Gray, FontStyle.Regular));


             // Brace matching
            DefaultStyleList.Add(new VenomCodeStyle("Brace matching", STYLE_BRACELIGHT,
                Color.Blue, FontStyle.Bold));
            // Only the background colour differs from the defaults set by the constructor.
            DefaultStyleList[DefaultStyleList.Count - 1].BackArgb = Color.Yellow.ToArgb();

            // Brace mis matching
            DefaultStyleList.Add(new VenomCodeStyle("Brace no match", STYLE_BRACEBAD,
                Color.Blue, FontStyle.Bold));
            DefaultStyleList[DefaultStyleList.Count - 1].BackArgb = Color.FromArgb(255, 190, 190).ToArgb();


            return DefaultStyleList;
 
        }


        // All the keywords and symbols as a hash table
        // We deal in int rather than TokType to avoid
        // having to include the venomLexer from the 
        // runtimeAssembly project.
        Dictionary<string, int> dictionary;


        private void LoadDictionary( string[] wordList, int styleNumber)
        {
            foreach (string keyword in wordList)
            {
                // Earlier lists win: a word in both the keyword and class lists keeps the keyword
                // style.
                if (!dictionary.ContainsKey(keyword))
                    dictionary.Add(keyword, styleNumber);
            }
        }


        private void initDictionary()
        {
            // We ignore case in keyeords
            dictionary = new Dictionary<string, int>
                    (StringComparer.OrdinalIgnoreCase);

            if (editorForm.venomIdeMDI.targetType == TargetType.VM2)
            {
                // Extract data from the lexer
                VenomLexer venomLexer = editorForm.venomIdeMDI.venomParser.Lex;

              
                LoadDictionary(venomLexer.KeywordList(),  VENOM_KEYWORD_STYLE);
                LoadDictionary(venomLexer.ClassList(),    VENOM_CLASS_STYLE);
                LoadDictionary(venomLexer.MessageList(), VENOM_MESSAGE_STYLE);
                LoadDictionary(venomLexer.PreprocList(), VENOM_KEYWORD_STYLE);   // treat these as keywords


                // Set after the lists load, so it overrides whatever style "Class" picked up from
                // them.
                dictionary["Class"] = VENOM_KEYWORD_STYLE;  // treat "Class" as a keyword
            }
            else
            {
                // Get the list from keywords.txt (Treat preprocs as keywords)

                string fileText = null;
                string kwFile = null;

                try
                {
                    // Get target specific file name.
                    kwFile = editorForm.venomIdeMDI.KeywordFileForTarget();

                    using (TextReader reader = new StreamReader(kwFile))
                    {
                        fileText = reader.ReadToEnd();
                    }

                    // An empty separator array makes Split break on any whitespace, so one word or
                    // section header per token is enough in the file.
                    string[] words = fileText.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);

                    // Words before the first [section] header get the default style.
                    int lastStyle = STYLE_DEFAULT;
                    foreach (string word in words)
                    {
                        // Any word starting with '[' is a section header, matched by substring,
                        // e.g. "[Keywords]" or "[PreprocNames]".
                        if (word[0] == '[')
                        {
                            if (word.ContainsUncased("Keywords"))
                                lastStyle = VENOM_KEYWORD_STYLE;
                            else if (word.ContainsUncased("Classes"))
                                lastStyle = VENOM_CLASS_STYLE;
                            else if (word.ContainsUncased("Messages"))
                                lastStyle = VENOM_MESSAGE_STYLE;
                            else if (word.ContainsUncased("Preproc"))
                                lastStyle =  VENOM_KEYWORD_STYLE; // treat preprocs as keywords
                            else
                                Debug.WriteLine("Got unknown keyword type: " + word);
                        }
                        else
                        {
                            // As in LoadDictionary, the first of two words differing only in
                            // case keeps its style.
                            if (!dictionary.ContainsKey(word))
                                dictionary.Add(word, lastStyle);
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    // An unreadable file leaves the dictionary partly filled; styling carries on
                    // with what was loaded.
                    MessageBox.Show("Exception in style lexer dictionary init\r" + ex.ToString(),
                        "Style lexer");                  
                }

            }
        }

        /// <summary>
        /// Read next character from a give range
        /// </summary>
        /// <returns>The next character or EOT if at end.</returns>
        private int GetNextChar()
        {
            if (_readpoint < _textlength)
                return _text[_readpoint++];
            else
            {
                // Moving the read point one past the end means the ReplaceChar each reader does
                // after EOT lands back on _textlength.
                _readpoint = _textlength + 1; // stops stuck at last character
                return EOT; // end of text
            }
        }


        private void ReplaceChar()
        {
            _readpoint--;
        }

        private void ReplaceNChars(int n)
        {
            _readpoint -= n;
        }
               

        /// <summary>
        /// Gets the start position and length of
        /// a token captured while reading characters.
        /// </summary>
        /// <returns></returns>
        private int GetTokenStartAndLength(out int length)
        {
            // Adjust if we read beyond the end
            // of the range.

            int readpoint = _readpoint;
            // After reading EOT the read point is _textlength + 1; clamp it so the run cannot pass
            // the end of the range.
            if (readpoint > _textlength)
                readpoint = _textlength;

            length = readpoint - _startoftoken;
            if (length < 0)
                length = 0;

            return _rangeStartPos + _startoftoken;
        }
              


        /// <summary>
        /// Test if a symbol is one of the defined
        /// Venom symbols characters
        /// </summary>
        /// <returns></returns>
        private bool isVenomSymbol(int c)
        {
            if ("=[].,<>!@#?/*+-():~^".IndexOf((char)c) < 0)
                return false;
            return true;
        } 


        private void ReadVenomNumber()
        {
            while(true)
            {                
                int c = GetNextChar();
                if (char.IsNumber((char)c))
                    continue;
                // This also takes '-' and '+' after any digit, so "3-4" styles as a single number.
                if (".-+-eE".IndexOf((char)c) >= 0)
                    continue;

                // Hands back the character that ended the number (or EOT) so the main loop sees it
                // next.
                ReplaceChar();

                return;
            }
        } 


        private void ReadHexNumber()
        {
            while (true)
            {
                int c = GetNextChar();
                if (char.IsDigit((char)c))
                    continue;
                if ("abcdefABCDEF".IndexOf((char)c) >= 0)
                    continue;

                ReplaceChar();

                return;
            }
        } 
      

        private void ReadBinaryNumber()
        {
            while (true)
            {
                int c = GetNextChar();
                if (c == '0' || c == '1')
                    continue;

                ReplaceChar();

                return;
            }
        } 
        
        private void ReadRestOfLine()
        {
            while (true)
            {
                
                int c = GetNextChar();
                
                // handle CR-LF
                if (c == '\r')
                {
                    // A lone CR also ends the line; only LF right after it is taken into the
                    // comment.
                    c = GetNextChar();
                    if (c != '\n')
                       ReplaceChar();
                    return;
                }
                if (c == '\n')
                   return;

                if (c == EOT)
                {
                    // Undoes the overshoot past the end so the comment run stops at the last
                    // character.
                    ReplaceChar();
                    return;
                }
            }
        }


        private void ReadAllWhiteSpace()
        {
            while (true)
            {
                int c = GetNextChar();
                // (char)EOT is not whitespace, so the loop also stops at end of text.
                if (!char.IsWhiteSpace((char)c))
                {
                    ReplaceChar();
                    return;
                }
 
            }
        }

        private void ReadWhiteSpaceInLine()
        {
            while (true)
            {
                int c = GetNextChar();
                if ((c != ' ') && (c != '\t'))
                {
                    ReplaceChar();
                    return;
                }
            }
        }

        // Read the sequence of characters from initial
        // quote character to closing quote character.
        private void ReadVenomQuotedSequence(int quote)
        {
            while (true)
            {
                int c = GetNextChar();
                // Control characters, line breaks included, end the string, so an unclosed quote
                // stops at the line end. The end character belongs to the string token except for
                // EOT.
                if (c == quote || c < ' ')
                {
                    if (c == EOT)
                        ReplaceChar();
                    return;
                }
                // A backslash escapes only the quote character; for anything else the next
                // character is read again as normal.
                if (c== '\\')
                {
                    c = GetNextChar(); // look ahead at next character
                    if (c != quote)
                        ReplaceChar();
                }
                 
            }
        }


        /// <summary>
        /// Read the rest of a characters making up a name like token
        /// </summary>
        private void ReadWordToken()
        {
            while (true)
            {
                int c = GetNextChar();
                // (char)EOT is neither letter nor digit, so end of text ends the word too.
                if (char.IsLetter((char)c))
                    continue;
                if (char.IsNumber((char)c))
                    continue;

                // handle some special characters
                if (c == '_')
                    continue;

                // Falling out of here we have accumulate the token
                ReplaceChar();

                return;
            }
        }


        /// <summary>
        /// Check how a given token is used.
        /// It may be a symbols, a Venom keyword etc.
        /// </summary>
        /// <returns>the style to use for the word</returns>
        private int StyleForWord()
        {
            // Take the text from the source and see if it's a
            // symbol or keyword for styling

            int length = _readpoint - _startoftoken;

            string word = _text.Substring(_startoftoken,length);
            if (word.UncasedEquals("TextBlock"))
            {
                // StyleTextBlock styles all it consumes and moves _startoftoken on, so the
                // STYLE_DEFAULT returned styles a zero-length run.
                StyleTextBlock();                
                return STYLE_DEFAULT;
            }


            // See if we have a symbol reference that we can use
            // to style the source code.
            int sourcePosition = _startoftoken + _rangeStartPos;
            // While the symbol database is out of date, keep a user-symbol style already on screen
            // so names do not flicker back to default.
            if (StyleAt(sourcePosition) == USER_SYMBOL_STYLE  &&  ! editorForm.venomIdeMDI.venomParser.SymbolDbValid)
                return USER_SYMBOL_STYLE;

            VenomLexer venomLexer = editorForm.venomIdeMDI.venomParser.Lex;            

            // Check if we have a symbol (user variable or something) for the token
            // and see if we want to treat it specially in styling.
          
            var symbolref = editorForm.sourceCode.SymbolAt(sourcePosition);

            if (symbolref != null)
            {
                // If the symbolrefence has a Definition, it means that
                // the symbol is actually defined in the source code
                // we're styling, and we want to style the reference
                // as a user symbol.
                if (symbolref.Definition != null)
                    return USER_SYMBOL_STYLE;

                // We can consider some late bound messages a user symbol ......
                if (symbolref.TokenType == TokType.LateBoundMessage
                    && venomLexer.GlobalClassMemberNames.ContainsKey(word))
                    return USER_SYMBOL_STYLE;

                // or a user defined Message
                if (symbolref.TokenType == TokType.LateBoundMessage
                    && venomLexer.VenomMessages.ContainsKey(word))
                    return VENOM_MESSAGE_STYLE;

                // If not, we should just carry on and use standard styling.
            }


            int style;

            // The order is the precedence: symbol database, then the dictionary, then system
            // implied messages.
            if (dictionary.TryGetValue(word, out style))
                return style;
            else if (venomLexer.SystemImpliedMessages.ContainsKey(word))
                return VENOM_MESSAGE_STYLE;
            else
                return STYLE_DEFAULT;   // no style, just ignore
          
        } 

        /// <summary>
        /// Special handling for textblocks.
        /// Normal styling is skipped.
        /// </summary>
        private void StyleTextBlock()
        {
            // Styles the word "TextBlock" read so far before the read point moves on.
            StyleToken(VENOM_KEYWORD_STYLE);

            // Skip the space following 'textblock'
            ReadAllWhiteSpace();

            // Style the identifier as 'none'
            StyleToken(STYLE_DEFAULT);

            // Read up to the ':'            
            ReadWordToken(); // skip the identifier

            // work out the length of the token.

            int length = _readpoint - _startoftoken;

            string identifier = _text.Substring(_startoftoken, length);

            // handle "end" case
            if (identifier.Equals("End"))
            {
                StyleToken(VENOM_KEYWORD_STYLE); // style 'end' as a keyword
                return;
            }

            // explicit style for the textblock name
            StyleToken(USER_SYMBOL_STYLE);  // style the identifier as a user symbol

            ReadWhiteSpaceInLine();

            // The following symbol must be a ":"
            char c = (char)GetNextChar();
            if (c != ':')
                return; // don't treat as a textblock if not :

            // Takes the colon and the rest of its line together, so text after the colon styles as
            // a symbol.
            ReadRestOfLine();

            StyleToken(SYMBOL_STYLE); // style the colon

            // Skip everything until the next "end"
            int p = _text.IndexOf("\r\nTextBlock End", _readpoint,
                             StringComparison.CurrentCultureIgnoreCase);
            
            // Testing p > 0 skips a match at offset 0, which the colon line read before it makes
            // impossible anyway.
            if ( p > 0)
            {
                // Gobble the whole textblock as embedded style
                _readpoint = p + 2; // points to the "End" keyword
                StyleToken(EMBEDDED_TEXT_STYLE);

 
                _readpoint += "TextBlock End".Length;  // points to first space after end
                StyleToken(VENOM_KEYWORD_STYLE);
            }
            else
            {
                // No terminator in this range: the rest of the range is embedded text.
                _readpoint = _text.Length;
                if (_readpoint <= _startoftoken)
                    _readpoint++;  

                StyleToken(EMBEDDED_TEXT_STYLE);
            }


        }


        private void CheckForEmbeddedText()
        {
            // Handles "<<<"
            // Accept the sequence of < and starting with 3.            
            ReadToLast('<');
            // The '<' that started it has been read already, so 3 means exactly "<<<"; "<<" or
            // "<<<<" just style as a symbol run.
            if (_readpoint - _startoftoken == 3)
            {
                StyleToken(SYMBOL_STYLE);
            }
            else
            {
                StyleToken(SYMBOL_STYLE);
                return;
           }

            // style the '<' symbol

            // Check for ":" which identifies that we use a name
            // to match the merminator ">>>". Scan ahead until
            // a ":", a space, or end of line.

            int c;
            // A line with no ':' leaves "<<<" standing alone, with the text after it styled as
            // default.
            do
            {
                c = GetNextChar();
                if (c == ':' || c == '\n' || c == EOT)
                    break;
            } while (true);

            // if we got a : deal with syles
            if (c == ':')
            {
                StyleToken(SYMBOL_STYLE);
                c = GetNextChar();
                // Expects CRLF after the ':'; the LF is taken along with the CR without checking
                // it.
                if (c == '\r')      // allow for CR-LF
                {
                    GetNextChar();
                    StyleToken(STYLE_DEFAULT);
                }
                else
                    ReplaceChar();
                // Scan embedded text into tokens
                StyleEmbeddedText();
            }
            else
            {
                // Stand alone "<<<";

                StyleToken(STYLE_DEFAULT);
            }
        }


        private void StyleEmbeddedText()
        {
            // Get remaining text to edidt
            int p = _text.IndexOf(">>>", _readpoint, StringComparison.CurrentCultureIgnoreCase);
            // As with text blocks, a terminator at offset 0 is not counted; the search covers only
            // this range.
            if (p > 0)
            {
                _readpoint = p;
                // Style the embedded string
                ReadToLast('>');

                // Gobble the closing delimiter
                ReplaceNChars(3);
                // The closing ">>>" is left for the main loop, which styles each '>' as a symbol.
                StyleToken(EMBEDDED_TEXT_STYLE);
             }
            else
            {
                _readpoint = _text.Length;
                // If the embedded text ends exactly at the range end the run would be empty; the
                // extra step is clamped back in GetTokenStartAndLength.
                if (_readpoint <= _startoftoken)
                    _readpoint++;  // make sure no zero length tokens
                StyleToken(EMBEDDED_TEXT_STYLE);
            }
        }


        /// <summary>
        /// Apply styling to a range of source characters.
        /// Checks if the range need adjustment in the source file.
        /// </summary>
        /// <param name="range"></param>
        public void ApplyStyleToSubRange(Range range)
        {
             // Read the tokens from the range as a plain string.          

            ExtractRangeData(range);

            // Scan the string
            while(true)
            {
                // Each branch must consume at least one character and call StyleToken, or the next
                // token would take in the skipped text.
                int c = GetNextChar();
                if (c == EOT)
                    return;

                if (char.IsWhiteSpace((char)c))
                {
                    ReadAllWhiteSpace();
                    StyleToken(STYLE_DEFAULT);
                    continue;
                }
               
                // ';' starts a comment that runs to the end of the line.
                if (c == ';')
                {
                    ReadRestOfLine(); // greedy eat comment characters 
                    StyleToken(COMMENT_STYLE);
                    continue;
                }

                if (char.IsLetter((char)c) ||  c == '_')
                {
                    ReadWordToken();
                    StyleToken(StyleForWord());
                    continue;
                }

                if (char.IsNumber((char)c))
                {
                    ReadVenomNumber();
                    StyleToken(NUMBER_STYLE);
                    continue;                   
                }

                if (c == '$')
                {
                    // Hex number
                    ReadHexNumber();
                    StyleToken(NUMBER_STYLE);
                    continue;                       
                }

                if (c == '%')
                {
                    // Binary
                    ReadBinaryNumber();
                    StyleToken(NUMBER_STYLE);
                    continue;                     
                }

                if (c == '\'' || c == '"' )
                {
                    ReadVenomQuotedSequence(c);
                    StyleToken(QUOTE_STYLE);
                    continue;
                }

                if (c == '<')
                {
                    CheckForEmbeddedText(); // handles "<<<"
                    continue;
                }

                if (c == '#')
                {
                    // Styles the '#' alone, then the word after it gets its own style.
                    StyleToken(VENOM_KEYWORD_STYLE);
                    ReadWordToken();
                    StyleToken(StyleForWord());
                    continue;
                }
                if (isVenomSymbol(c) )
                {
                    StyleToken(SYMBOL_STYLE);
                    continue;
                }

                StyleToken(STYLE_DEFAULT);

            }
        }


        /// <summary>
        /// Regions are searched in list order and the first one ending after the range start is
        /// used, so the list must be sorted by position.
        /// </summary>
        private HashIfRegion IntersectingHashIfRegion(Range range, out bool insideIt)
        {
            HashIfRegion foundHashIfRegion = null;
            insideIt = false;

            if ( editorForm.HashIfRegions.Count > 0)
            {
                // Get the first region that touches the range.
                int rangeStart = range.Start;
                for (int i = 0; i < editorForm.HashIfRegions.Count; i++)
                {
                    HashIfRegion hir = editorForm.HashIfRegions[i];
                    // A region ending exactly at the range start does not touch it, since End is
                    // exclusive.
                    if (hir.End <= rangeStart)
                        continue; 

                    // Found one
                    if (rangeStart >= hir.Start)
                    {
                        foundHashIfRegion = hir;
                        insideIt = true;
                    }
                    else if (range.End >= hir.Start)
                        foundHashIfRegion = hir;
                    break;                   
                }

            }
            return foundHashIfRegion;
        }

        // Styles region range in hashif style
        private void StyleHashIfOff(HashIfRegion hir, Range range)
        {
            int rangeStart = hir.Start;
            if (range.Start > rangeStart)
                rangeStart = range.Start;
            int rangeEnd = hir.End;
            if (range.End < rangeEnd)
                rangeEnd = range.End;

            VenomIdeExtensions.StyleRun(scintilla,rangeStart, rangeEnd - rangeStart, HASHIFOFF_STYLE);

            // Moving range.Start to the end of the styled part lets the caller loop style what
            // follows.
            if (rangeEnd < range.Start)
                throw new Exception("Range end before start in StyleHashIfOff");
            range.Start = rangeEnd;
        }


        /// <summary>
        /// Recalculates a larger source range because there
        /// is a embedded raw text flow in the source which
        /// is continued onto the next part of the range.
        /// Example:
        /// <<<
        /// this is a test of long emort lsljsdhf sld shfisu 
        /// hsd slkdjf slkfdj f sfs fhsflisdf fsdjfklshf l
        /// sslk<<gjgj>>> stuff; 
        /// the string at the end should be styled
        /// </summary>
        /// <returns></returns>
        private Range recalcRangeForFlow(Range initialRange)
        {
            // Work backwards looking for start of the string
            // we could not see last time around.

            const int lineLookback = 2;
            // Stays 0 when no such line exists, so the whole document up to the range end is
            // styled again.
            int start = 0;


            var scintilla = editorForm.Editor;
            // Looks back from lineLookback lines above the range start for the first line whose
            // first character is not embedded text, and styles from there.
            int pos = initialRange.Start;
            int line = scintilla.LineFromPosition(pos);
            int at = line - lineLookback;
            for (; at >= 0; at--)
            {
                
                var liner = scintilla.Lines[at];               
                if (scintilla.GetStyleAt(liner.Position) != EMBEDDED_TEXT_STYLE)
                {
                    start = liner.Position;
                    break;
                }
            }

            // Get the recalced range.
            return scintilla.GetRange(start,initialRange.End);
        }


        /// <summary>
        /// Leaves the read point just after the last of a run of c; the first c must have been read
        /// already by the caller.
        /// </summary>
        private void ReadToLast(int c)
        {
            // Keeps reading and resets readpoint until we read
            // another character

            int c1;
            do
            {
                c1 = GetNextChar();
            } while (c1 == c);

            ReplaceChar();

        }

       
        
        // Apply a given style to the current run of characters
        // pick up
        private void StyleToken(int style)
        {
            int length;
            // Get the start and length and the start position of the
            // string to style
            int p = GetTokenStartAndLength( out length);

            // Style the "text run" we have found using the current style
            VenomIdeExtensions.StyleRun(scintilla, p, length, style);

           

            // The next token begins where this one ended, so every character read ends up in
            // exactly one run.
            _startoftoken = _readpoint;
        }

        internal int StyleAt(int pos)
        {
            return scintilla.GetStyleAt(pos);
        }


        // Handles the styling of the current range of the scintilla editor
        // used as the entry point to this class.
        // We start off by getting the range we want to style.
        public void ApplyStyleToRange(Range range)
        {
            try
            {
                applyStyleToRange(range);
            }
            catch (Exception ex)
            {
                if (StylingExceptionFlag)
                {
                    StylingExceptionFlag = false; // only report once.
                    // The dialog's out value decides whether later exceptions are reported again.
                    VenomIdeMDI.MainForm.DeveloperDebugExceptionDialogue(ex.ToString(), "Styling exception",out StylingExceptionFlag);
                }

            }

        }

        internal bool StylingExceptionFlag = true;

        private void applyStyleToRange(Range range)
        { 
            // Adjust the start to the start of the line.
            // This ensures that all tokens on the start line
            // are done, even if they overlap the start of
            // our orginal range.
            range.AlignStartToLine();

            // Embedded text continued from earlier lines
            if (StyleAt(range.Start) == EMBEDDED_TEXT_STYLE || StyleAt(range.Start - 3) == EMBEDDED_TEXT_STYLE)
            {
                range = recalcRangeForFlow(range);
            }


            // This range is held "as typed" so thst we can work out
            // whether we are editing on the same line as we edited
            // from.
            OriginalStyleRange = new Range(scintilla,range.Start, range.End); 

            // See if we have a disabled styling range ....
            while (range.End > range.Start)
            {
                bool insideIt;
                HashIfRegion hashIfRegion = IntersectingHashIfRegion(range, out insideIt);
                if (hashIfRegion == null)
                {
                    // With no region left, the rest is styled normally and the loop stops.
                    ApplyStyleToSubRange(range);
                    return;
                }
              
                if (insideIt)
                {
                    StyleHashIfOff(hashIfRegion, range);
                }
                else
                {
                    // Style up to start off hashif
                    Range subRange = new Range(scintilla, range.Start, hashIfRegion.Start);
                    // The normal text before the region is styled on its own copy of the range so
                    // the lexer state does not run into the region.
                    ApplyStyleToSubRange(subRange);
                    StyleHashIfOff(hashIfRegion, range);
                } 
             }                
        }

        private void ExtractRangeData(Range range)
        {
            // Store range characteristics
            _rangeStartPos = range.Start;
            // The text is copied once; later edits to the document do not change this scan.
            _text = range.Text;
            _textlength = _text.Length;
            _readpoint = 0;
            _startoftoken = 0;
        }

        /// <summary>
        /// True if the style at the position indicates that completions should
        /// no be provided because they're sting is "bad";
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        internal bool NonAutoCompleteStyleAt(int pos)
        {
            switch (StyleAt(pos))
            {
                case NUMBER_STYLE:
                case COMMENT_STYLE:
                case QUOTE_STYLE:
                case HASHIFOFF_STYLE:
                case EMBEDDED_TEXT_STYLE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true if the bye at pos is suitable for
        /// match highlighting; must not be disabled or commented.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        internal bool NonBraceMatchStyleAt(int pos)
        {
            // Unlike NonAutoCompleteStyleAt, numbers count here, so a bracket next to a number is
            // still matched.
            switch (StyleAt(pos))
            {
             
                case COMMENT_STYLE:
                case QUOTE_STYLE:
                case HASHIFOFF_STYLE:
                case EMBEDDED_TEXT_STYLE:
                    return true;
                default:
                    return false; 
            }
        }

        // Return true if a style is suitbale to take into account
        // for autoindent
        internal bool AutoIndentStyleAt(int pos)
        {
            // Only disabled and embedded text are ignored; comments and strings still count for
            // indenting.
            switch (StyleAt(pos))
            {               
                case HASHIFOFF_STYLE:
                case EMBEDDED_TEXT_STYLE:
                    return false;
                default:
                    return true;
            }
        }
    }
}

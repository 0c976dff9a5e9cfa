/*
 * Marks a span of lines in a named file that an error refers to, with a text form for display.
 */
namespace VenomIDE2
{ 
    class ErrorInformation
    {
        public string FileName;
        public int LineNumber;
        public int EndLineNumber;

        /// <summary>
        /// Without given lines, both line numbers start at -1, which marks them as not yet set.
        /// </summary>
        public ErrorInformation()
        {
            LineNumber = -1;EndLineNumber=-1;
        }
        
        public ErrorInformation(int startLine, int endLine) 
        {
            LineNumber = startLine;
            EndLineNumber=endLine;
        }

        public override string ToString()
        {
            return "ErrorInformation: <" + FileName + ">, " + LineNumber + ", " + EndLineNumber;
        }
    } 
} 

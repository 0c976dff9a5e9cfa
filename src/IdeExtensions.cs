/*
 * Declares the enumerations shared across the IDE: editor indicator slots, member access levels,
 * data types, lexer mode flags, symbol usage, token kinds, search options, resize handles,
 * preprocessor directives, target machines, reset choices and download packet flags. LexModes,
 * VIDESearchFlags and DLflags are bit flags whose single members are distinct powers of two, so
 * they can be combined. The other enums are plain choices numbered by declaration order. TokType
 * groups its members between marker values such as BinaryOperators and BinaryOperatorsEnd.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ScintillaNET;

namespace VenomIDE2
{
    internal enum IndicatorTypes
    {
        /// <summary>
        /// Values are fixed explicitly at 0 to 3, so reordering these members does not change their
        /// numbers.
        /// </summary>
        FindHighlightAll = 0,
        NavigationTarget = 1,
        SyntaxError = 2,
        Warning = 3
    }

    internal enum MemberAccessModifier
    {
        None,
        Private,
        Protected,
        Public
    }

    internal enum VenomDataType
    {
        Bool,
        Int,
        Float,
        String,
        MessageReference,
        Variable
    }

    [Flags]
    internal enum LexModes
    {
        /// <summary>
        /// Each single mode owns one bit, so the combinations below built with + give the same
        /// value as combining with |.
        /// </summary>
        None = 0x00,
        DefineGlobals = 0x01,
        SeeGlobals = 0x02,
        DefineLocals = 0x04,
        SeeLocals = 0x08,
        DefineMembers = 0x10,
        SeeMembers = 0x20,
        LateBoundMessages = 0x40,
        SetClassGlobals = 0x80,
        RestrictToClassGlobals = 0x100,
        DefineMacros = 0x200,

        // Common combos
        MessageSendMode = SeeMembers + LateBoundMessages,
        SeeAndDefineGlobals = DefineGlobals + SeeGlobals,
        /// <summary>
        /// ProcedureBody is 0x01 + 0x08 + 0x02 = 0x0B.
        /// </summary>
        ProcedureBody = DefineGlobals + SeeLocals + SeeGlobals,
        /// <summary>
        /// MethodBody is 0x01 + 0x08 + 0x02 + 0x20 + 0x100 = 0x12B, the only combination here that
        /// includes RestrictToClassGlobals.
        /// </summary>
        MethodBody = DefineGlobals + SeeLocals + SeeGlobals + SeeMembers + RestrictToClassGlobals,
        /// <summary>
        /// ClassGlobalDeclaration is 0x02 + 0x01 + 0x80 = 0x83.
        /// </summary>
        ClassGlobalDeclaration = SeeGlobals + DefineGlobals + SetClassGlobals
    };

    public enum TargetType { None, VM1, VM2 }

    [Flags]
    public enum VIDESearchFlags
    {
        /// <summary>
        /// Powers of two so options combine; MatchCase | WholeWord is 3, and Backwards sits at 0x10
        /// = 16.
        /// </summary>
        None = 0,
        MatchCase = 1,
        WholeWord = 2,
        WordStart = 4,
        RegExp = 8,
        Backwards = 0x10
    }

    internal enum DragHandles
    {
        None,
        BottomLeft,
        TopRight
    }

    internal enum PreProcSymbol
    {
        None,
        Define,
        Redefine,
        Undef,
        If,
        Else,
        ElIf,
        EndIf
    }
    internal enum SymbolUsedAs
    {
        None,
        Procedure,
        Object,
        Class,
        Array,
        TextBlock,
        Local,
        Parameter,
        SetValue,
        Method,
        Constructor,
        Member,
        VenomKeyWord,
        VenomMessage,
        VenomClass,
        SystemImpliedMessage,
        PreProcessor
    }
    internal enum SymbolUsedFor
    {
        None,
        Assignment,
        Instantiation,
        Inheritance,
        TakePointer
    }

    // Types of tokens we parse to.
    internal enum TokType
    {
        /// <summary>
        /// With no explicit values, each member's number is its position, so inserting a member
        /// shifts every later one, including the group marker members.
        /// </summary>
        NoToken,
        To,
        Local,
        Return,
        End,
        Try,
        Catch,
        If,
        While,
        Repeat,
        Every,
        Else,
        Start,
        CLS,
        CR,
        BS,
        GotoXY,
        Beep,
        Chr,
        List,
        Delete,
        Font,
        All,
        Task,
        Word,
        Make,
        Exit,
        Print,
        Forever,
        Index,
        Index0,
        True,
        False,
        Nil,
        Stop,
        Case,
        Wait,
        Await,
        Select,
        Call,
        Help,
        Left,
        Right,
        Centre,
        Justified,
        Home,
        Swap,
        Then,
        Int_Keyword,
        Float_Keyword,
        New,
        Do,
        Until,
        Any,
        Break,
        Nop,
        Autodestruct,
        Htab,
        Vtab,
        This,
        Derived,
        Base,
        ParamCount,
        Parameter,
        TextBlock,
        Assignment,
        Global_Keyword,
        Unsigned,
        Char,
        Private,
        Public,
        Protected,
        // Prefix unary operators
        Lpar,
        Rpar,
        Bra,
        Ket,
        Comma,
        /// <summary>
        /// Marker that, with PrefixOperatorsEnd, brackets the prefix operator group.
        /// </summary>
        PrefixOperators,
        UnaryMinus,
        Inv,
        Typeof,
        // Numeric prefix operators
        Sqrt,
        Exp,
        Log,
        Sin,
        Cos,
        Tan,
        Asin,
        Acos,
        Atan,
        Abs,
        Pling,
        Query,
        PrefixOperatorsEnd,
        // Postfix unary operators
        PostfixOperators,
        Is,
        As,
        Has,
        IsFalse,
        PostfixOperatorsEnd,
        // Control/bracketing tokens
        Dot,
        Colon,
        BecomesEq,
        AtSymbol,
        Tilda,
        // Binary operators
        BinaryOperators,
        And,
        AndAlso,
        OrElse,
        Plus,
        Minus,
        Star,
        Slash,
        Div,
        Mod,
        Or,
        Eor,
        Equals,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterThanOrEq,
        LessThanOrEq,
        ShiftLeft,
        ShiftRight,
        Circumflex,
        BinaryOperatorsEnd,
        // NameLike tokens
        NamelikeTokensStart,
        GlobalName,
        MemberName,
        LocalName,
        LateBoundMessage,
        /// <summary>
        /// Splits the name-like group: GlobalName to LateBoundMessage come before this marker, and
        /// the remaining names come after it.
        /// </summary>
        NameLikeTokensAssignmentEnd,
        VenomMessage,
        VenomClass,
        PreProc,
        SystemImpliedMessage,
        MacroName,
        UnknownName,
        NamelikeTokensEnd,
        // Const tokens
        IntegerConstant,
        FloatConstant,
        StringConstant,
        // Single instances
        EndOfText,
        Unknown
    }

    internal enum VM2ResetType
    {
        ClearMemoryYes,
        ClearMemoryNo,
        StayAtPrompt
    }
}

namespace VenomIDE2
{
    /// <summary>
    /// Flags of a program packet's header, sent in hex (VenomProgramPacket).
    /// </summary>
    [Flags]
    internal enum DLflags
    {
        DontReport = 0x01,
        DeleteOld = 0x02,
        NoEcho = 0x04,
        AnalyseCode = 0x08,
        ShowWarnings = 0x10,
        HandshakeHW = 0x20,
        HandshakeSW = 0x40,
        LastFile = 0x80,
        /// <summary>
        /// FirstFile is 0x100, beyond one byte, so FirstFile | LastFile gives 0x180.
        /// </summary>
        FirstFile = 0x100
    }
}

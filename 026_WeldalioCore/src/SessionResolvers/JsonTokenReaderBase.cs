/*
 * Turns JSON text into a stream of tokens. JsonTokenizer reads characters through CharSource,
 * which can hold one pushed-back character, and runs a state machine: _state records where in the
 * grammar the reader stands, and _stack records the enclosing containers. Each structural or value
 * character is checked against the states in which it may appear before the state moves on.
 * ListTokenReader replays a list of tokens already read and then hands over to another reader.
 * After the end-of-document token has been returned, a further read throws.
 */
namespace SessionResolvers
{
    abstract partial class JsonTokenReaderBase
    {
        private partial class ListTokenReader : JsonTokenReaderBase
        {
            /// <summary>
            /// Tokens in repeated come out first, in order; once they run out, every later token
            /// comes from iterator's Next.
            /// </summary>
            internal ListTokenReader(System.Collections.Generic.IList<JsonToken> repeated, JsonTokenReaderBase iterator)
            {
                _repeated = repeated;
                _iterator = iterator;
            }

            protected override JsonToken ReadToken()
            {
                // Once the index reaches Count, including for an empty list, it is no longer
                // advanced, so every later call goes straight to the wrapped reader.
                if (_repeatedIndex >= _repeated.Count)
                {
                    return _iterator.Next();
                }

                return _repeated[_repeatedIndex++];
            }
        }

        private sealed partial class JsonTokenizer : JsonTokenReaderBase
        {
            /// <summary>
            /// These are the four states in which a value may begin: document start, after a colon,
            /// right after '[' and after a comma inside an array. They are combined as bit flags,
            /// so ValidateState tests membership with one AND.
            /// </summary>
            static JsonTokenizer() => ValueStartStates = TokenizerState.StartOfDocument | TokenizerState.ObjectAfterColon | TokenizerState.ArrayStart | TokenizerState.ArrayAfterComma;

            /// <summary>
            /// Starts at StartOfDocument with a Document entry at the bottom of the stack. After
            /// the outermost object or array closes, PopContainer still finds that parent and moves
            /// to ExpectedEndOfDocument.
            /// </summary>
            internal JsonTokenizer(System.IO.TextReader reader)
            {
                _stack = new System.Collections.Generic.Stack<ContainerKind>();
                _tokenizer = new CharSource(reader);
                _state = TokenizerState.StartOfDocument;

                _stack.Push(ContainerKind.Document);
            }

            protected override JsonToken ReadToken()
            {
                // ReaderExhausted is set only after EndDocument has been returned, so this guards
                // reads past the end.
                if (_state == TokenizerState.ReaderExhausted)
                {
                    throw new System.InvalidOperationException(a.ConfigKeys.ReadAfterEndOfDocumentMessage());
                }

                // The loop continues only for whitespace, colons and commas, which change state or
                // are skipped but yield no token.
                while (true)
                {
                    char? currentCharacter = _tokenizer.Read();
                    if (currentCharacter == null)
                    {
                        // Input may end only after a complete top-level value. Empty input ends in
                        // StartOfDocument and "{" ends in ObjectStart, so both throw here.
                        ValidateState(TokenizerState.ExpectedEndOfDocument, a.ConfigKeys.UnexpectedEndOfDocumentMessage());
                        _state = TokenizerState.ReaderExhausted;
                        return JsonToken.EndDocument();
                    }

                    switch (currentCharacter.Value)
                    {
                        // These four whitespace characters are skipped; any other unlisted
                        // character reaches the default case.
                        case '\t':
                        case '\n':
                        case '\r':
                        case ' ':
                            break;

                        case ':':
                            // A colon is valid only right after a property name.
                            ValidateState(TokenizerState.ObjectBeforeColon, a.ConfigKeys.InvalidColonStateMessage());
                            _state = TokenizerState.ObjectAfterColon;
                            break;

                        case ',':
                            ValidateState(TokenizerState.ObjectAfterProperty | TokenizerState.ArrayAfterValue, a.ConfigKeys.InvalidCommaStateMessage());
                            // After an object member the state becomes ObjectAfterComma, where
                            // only a name may follow. So in {"a":1,} the closing brace fails,
                            // because ObjectAfterComma is not among its allowed states.
                            _state = _state == TokenizerState.ObjectAfterProperty ? TokenizerState.ObjectAfterComma : TokenizerState.ArrayAfterComma;
                            break;

                        case '\"':
                            string stringValue = ReadString();
                            // In ObjectStart or ObjectAfterComma a string is a property name and a
                            // colon must follow; in any other state it is checked as a value.
                            if ((_state & (TokenizerState.ObjectStart | TokenizerState.ObjectAfterComma)) != 0)
                            {
                                _state = TokenizerState.ObjectBeforeColon;
                                return JsonToken.Name(stringValue);
                            }

                            ValidateAndUpdateStateForValue(a.ConfigKeys.InvalidStringStateMessage());
                            return JsonToken.Value(stringValue);

                        case '{':
                            // Allowed only where a value may start. Object is pushed so the
                            // matching brace can restore the enclosing state.
                            ValidateState(ValueStartStates, a.ConfigKeys.InvalidOpenBraceStateMessage());
                            _state = TokenizerState.ObjectStart;
                            _stack.Push(ContainerKind.Object);
                            return JsonToken.StartObject();

                        case '}':
                            // ObjectStart is accepted so that {} is valid; a close after a colon
                            // or comma is rejected.
                            ValidateState(TokenizerState.ObjectAfterProperty | TokenizerState.ObjectStart, a.ConfigKeys.InvalidCloseBraceStateMessage());
                            PopContainer();
                            return JsonToken.EndObject();

                        case '[':
                            ValidateState(ValueStartStates, a.ConfigKeys.InvalidOpenBracketStateMessage());
                            _state = TokenizerState.ArrayStart;
                            _stack.Push(ContainerKind.Array);
                            return JsonToken.StartArray();

                        case ']':
                            // ArrayStart is accepted so that [] is valid; [1,] fails because
                            // ArrayAfterComma is not allowed here.
                            ValidateState(TokenizerState.ArrayAfterValue | TokenizerState.ArrayStart, a.ConfigKeys.InvalidCloseBracketStateMessage());
                            PopContainer();
                            return JsonToken.EndArray();

                        case 'n':
                            // The switch has already consumed the first character, and
                            // ConsumeLiteral checks the rest. Characters after the literal are
                            // left for the next call, where, for example, a trailing letter
                            // reaches the default case.
                            ConsumeLiteral(a.ConfigKeys.NullLiteral());
                            ValidateAndUpdateStateForValue(a.ConfigKeys.InvalidNullStateMessage());
                            return JsonToken.Null();

                        case 't':
                            ConsumeLiteral(a.ConfigKeys.TrueLiteral());
                            ValidateAndUpdateStateForValue(a.ConfigKeys.InvalidTrueStateMessage());
                            return JsonToken.True();

                        case 'f':
                            ConsumeLiteral(a.ConfigKeys.FalseLiteral());
                            ValidateAndUpdateStateForValue(a.ConfigKeys.InvalidFalseStateMessage());
                            return JsonToken.False();

                        // A minus sign or a digit starts a number. ReadNumber pushes back the
                        // first character after the number, so the next call sees it.
                        case '-':
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            double doubleValue = ReadNumber(currentCharacter.Value);
                            ValidateAndUpdateStateForValue(a.ConfigKeys.InvalidNumberStateMessage());
                            return JsonToken.Value(doubleValue);

                        default:
                            // Any other character, such as a single quote or a letter that starts
                            // no literal, is rejected, and the character is appended to the
                            // message.
                            throw new Google.Protobuf.InvalidJsonException(a.ConfigKeys.InvalidFirstCharacterMessage() + currentCharacter.Value);
                    }
                }
            }

            private void ValidateState(TokenizerState requiredState, string error)
            {
                // Passes when the current state is any one of the required flags. The error
                // message gets the current state's name appended.
                if ((requiredState & _state) == 0)
                {
                    throw _tokenizer.CreateException(error + _state);
                }
            }

            /// <summary>
            ///     Reads a string from the tokenizer, with the opening/closing double quote
            ///     character as the last character read.
            /// </summary>
            private string ReadString()
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();

                // True while the last appended character is a high surrogate still waiting for its
                // low half.
                bool haveHighSurrogate = false;
                while (true)
                {
                    char c = _tokenizer.ReadOrThrow(a.ConfigKeys.UnterminatedStringMessage());
                    // Raw control characters below space are rejected; a tab must be written as
                    // \t, and the escape is accepted.
                    if (c < ' ')
                    {
                        throw _tokenizer.CreateException(string.Format(System.Globalization.CultureInfo.InvariantCulture, a.ConfigKeys.InvalidStringCharacterFormat(), (int)c));
                    }

                    if (c == '\"')
                    {
                        // A string may not end after an unpaired high surrogate.
                        if (haveHighSurrogate)
                        {
                            throw _tokenizer.CreateException(a.ConfigKeys.InvalidSurrogatePairMessage());
                        }

                        return builder.ToString();
                    }

                    if (c == '\\')
                    {
                        c = ReadEscapedCharacter();
                    }

                    if (haveHighSurrogate != char.IsLowSurrogate(c))
                    {
                        throw _tokenizer.CreateException(a.ConfigKeys.InvalidSurrogatePairMessage());
                    }

                    haveHighSurrogate = char.IsHighSurrogate(c);

                    builder.Append(c);
                }
            }

            private char ReadEscapedCharacter()
            {
                // Reading past the end right after a backslash throws.
                char escaped = _tokenizer.ReadOrThrow(a.ConfigKeys.UnterminatedEscapeMessage());

                switch (escaped)
                {
                    case 'n':
                        return '\n';

                    case '\\':
                        return '\\';

                    case 'b':
                        return '\b';

                    case 'f':
                        return '\f';

                    case 'r':
                        return '\r';

                    case 't':
                        return '\t';

                    case '\"':
                        return '\"';

                    case '/':
                        return '/';

                    case 'u':
                        return ParseUnicodeEscape();

                    default:
                        // Any other escape letter is rejected, and its character code is put into
                        // the message.
                        throw _tokenizer.CreateException(string.Format(System.Globalization.CultureInfo.InvariantCulture, a.ConfigKeys.InvalidEscapeFormat(), (int)escaped));
                }
            }

            private char ParseUnicodeEscape()
            {
                int result = 0;
                // Each hex digit shifts the total left by 4 bits and adds its value. For "00e9"
                // the total goes 0, 0, 14, then 14*16+9 = 233.
                for (int i = 0; i < 4; i++)
                {
                    char c = _tokenizer.ReadOrThrow(a.ConfigKeys.UnterminatedUnicodeEscapeMessage());
                    int nibble;
                    if (c >= '0' && c <= '9')
                    {
                        nibble = c - '0';
                    }
                    else if (c >= 'a' && c <= 'f')
                    {
                        nibble = c - 'a' + 10;
                    }
                    else if (c >= 'A' && c <= 'F')
                    {
                        nibble = c - 'A' + 10;
                    }
                    else
                    {
                        throw _tokenizer.CreateException(string.Format(System.Globalization.CultureInfo.InvariantCulture, a.ConfigKeys.InvalidEscapeFormat(), (int)c));
                    }

                    result = (result << 4) + nibble;
                }

                // Four hex digits fit in 16 bits, so the cast loses nothing. A lone surrogate is
                // returned as is, and ReadString checks the pairing.
                return (char)result;
            }

            /// <summary>
            ///     Reads the rest of a literal whose first character has already been read.
            /// </summary>
            /// <param name="literal">The whole literal text.</param>
            private void ConsumeLiteral(string literal)
            {
                // Starts at index 1 because the switch in ReadToken already consumed the literal's
                // first character.
                for (int i = 1; i < literal.Length; i++)
                {
                    char? nextChar = _tokenizer.Read();
                    if (nextChar == null)
                    {
                        // Input ending part way through the literal is reported with the expected
                        // literal text.
                        throw _tokenizer.CreateException(a.ConfigKeys.UnexpectedEndOfLiteralMessage() + literal);
                    }

                    if (nextChar.Value != literal[i])
                    {
                        throw _tokenizer.CreateException(a.ConfigKeys.InvalidLiteralMessage() + literal);
                    }
                }
            }

            private double ReadNumber(char initialCharacter)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // A leading minus goes into the buffer. Any other first character is a digit,
                // which is pushed back so ReadInt reads it as the first digit of the integer part.
                if (initialCharacter == '-')
                {
                    builder.Append(a.ConfigKeys.MinusSign());
                }
                else
                {
                    _tokenizer.Unread(initialCharacter);
                }

                // Each helper returns the first character it did not use, and the next stage
                // decides from it. For -12.5e3 followed by a comma, the buffer becomes -12.5E3,
                // the comma is pushed back, and the parse gives -12500.
                char? next = ReadInt(builder);
                if (next == '.')
                {
                    next = ReadFrac(builder);
                }

                if (next == 'e' || next == 'E')
                {
                    next = ReadExp(builder);
                }

                // The character after the number, such as ',' or ']', belongs to the next token,
                // so it is pushed back. Nothing is pushed back at end of input.
                if (next != null)
                {
                    _tokenizer.Unread(next.Value);
                }

                try
                {
                    // The invariant culture makes '.' the decimal separator whatever the system
                    // locale is. The styles allow only a sign, a decimal point and an exponent.
                    return double.Parse(builder.ToString(), System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.OverflowException)
                {
                    // An overflow is reported as a JSON error that includes the number's text.
                    throw _tokenizer.CreateException(a.ConfigKeys.NumberOutOfRangeMessage() + builder);
                }
            }

            /// <summary>
            ///     Reads an integer as specified by the JSON spec:
            ///     integer = digit1-9 *DIGIT / "0"
            /// </summary>
            /// <returns>
            ///     The next character in the sequence, to make it easier to keep
            ///     the parsing loop simple.
            /// </returns>
            private char? ReadInt(System.Text.StringBuilder builder)
            {
                // A digit must come first, so "-" alone or "-x" fails here.
                char first = _tokenizer.ReadOrThrow(a.ConfigKeys.InvalidNumberMessage());
                if (first < '0' || first > '9')
                {
                    throw _tokenizer.CreateException(a.ConfigKeys.InvalidNumberMessage());
                }

                builder.Append(first);
                char? next = ConsumeDigits(builder, out int digitCount);
                // A leading zero may not be followed by digits: "012" is rejected, while "0" and
                // "0.5" pass.
                if (first == '0' && digitCount != 0)
                {
                    throw _tokenizer.CreateException(a.ConfigKeys.LeadingZeroMessage());
                }

                return next;
            }

            private char? ReadFrac(System.Text.StringBuilder builder)
            {
                builder.Append('.');
                char? next = ConsumeDigits(builder, out int digitCount);
                // At least one digit must follow the point, so "1." fails.
                if (digitCount == 0)
                {
                    throw _tokenizer.CreateException(a.ConfigKeys.MissingFractionDigitsMessage());
                }

                return next;
            }

            private char? ReadExp(System.Text.StringBuilder builder)
            {
                // 'e' and 'E' both become 'E' in the buffer. A following sign is kept; any other
                // character is pushed back for ConsumeDigits.
                builder.Append('E');
                char? next = _tokenizer.Read();
                if (next == null)
                {
                    throw _tokenizer.CreateException(a.ConfigKeys.UnexpectedEndInExponentMessage());
                }

                if (next == '-' || next == '+')
                {
                    builder.Append(next.Value);
                }
                else
                {
                    _tokenizer.Unread(next.Value);
                }

                next = ConsumeDigits(builder, out int digitCount);
                // An exponent needs digits, so "1e" and "1e+" throw.
                if (digitCount == 0)
                {
                    throw _tokenizer.CreateException(a.ConfigKeys.MissingExponentDigitsMessage());
                }

                return next;
            }

            /// <summary>
            /// Returns the first non-digit, already consumed, or null at end of input; the caller
            /// must push it back or act on it. count lets callers insist on at least one digit.
            /// </summary>
            private char? ConsumeDigits(System.Text.StringBuilder builder, out int count)
            {
                count = 0;
                while (true)
                {
                    char? next = _tokenizer.Read();
                    if (next == null || next < '0' || next > '9')
                    {
                        return next;
                    }

                    count++;
                    builder.Append(next.Value);
                }
            }

            private void ValidateAndUpdateStateForValue(string errorPrefix)
            {
                // A value is allowed only in the value-start states. The switch then moves to a
                // state where only a separator or a closing character may follow.
                ValidateState(ValueStartStates, errorPrefix);
                switch (_state)
                {
                    case TokenizerState.StartOfDocument:
                        // A top-level scalar completes the document; after "42" only the end of
                        // input is accepted.
                        _state = TokenizerState.ExpectedEndOfDocument;
                        break;

                    case TokenizerState.ObjectAfterColon:
                        _state = TokenizerState.ObjectAfterProperty;
                        break;

                    case TokenizerState.ArrayStart:
                    case TokenizerState.ArrayAfterComma:
                        _state = TokenizerState.ArrayAfterValue;
                        break;

                    default:
                        // Guards against a state outside the four value-start states handled
                        // above.
                        throw new System.InvalidOperationException(a.ConfigKeys.UnexpectedStateMessage());
                }
            }

            private void PopContainer()
            {
                // Pops the container just closed, then peeks at its parent, so a finished object
                // or array counts as one value read in the parent.
                _stack.Pop();
                ContainerKind parent = _stack.Peek();
                _state = parent switch
                {
                    ContainerKind.Object => TokenizerState.ObjectAfterProperty,
                    ContainerKind.Array => TokenizerState.ArrayAfterValue,
                    ContainerKind.Document => TokenizerState.ExpectedEndOfDocument,
                    _ => throw new System.InvalidOperationException(a.ConfigKeys.UnexpectedContainerMessage() + parent),
                };
            }

            internal partial class CharSource
            {
                /// <summary>
                /// Wraps the reader with a one-character pushback slot.
                /// </summary>
                internal CharSource(System.IO.TextReader reader)
                {
                    _reader = reader;
                }

                internal char? Read()
                {
                    // A pushed-back character is returned before anything more is read from the
                    // reader.
                    if (_pushedBack.HasValue)
                    {
                        char? result = _pushedBack;
                        _pushedBack = null;
                        return result;
                    }

                    int next = _reader.Read();
                    // TextReader.Read returns -1 at end of input, which becomes null here.
                    if (next == -1)
                    {
                        return null;
                    }

                    return (char)next;
                }

                /// <summary>
                /// Used where the end of input is an error; the given message becomes the exception
                /// text.
                /// </summary>
                internal char ReadOrThrow(string messageOnEndOfInput)
                {
                    char? next = Read();
                    if (next == null)
                    {
                        throw CreateException(messageOnEndOfInput);
                    }

                    return next.Value;
                }

                internal void Unread(char c)
                {
                    // There is only one slot, so a second Unread with no Read in between throws
                    // instead of losing a character.
                    if (_pushedBack.HasValue)
                    {
                        throw new System.InvalidOperationException(a.ConfigKeys.DoubleUnreadMessage());
                    }

                    _pushedBack = c;
                }

                /// <summary>
                /// Only builds the exception; callers throw it themselves.
                /// </summary>
                internal Google.Protobuf.InvalidJsonException CreateException(string message)
                {
                    return new Google.Protobuf.InvalidJsonException(message);
                }
            }
        }
    }
}

using System;
using qualelia;
using qualelia.Server;
using qualelia.Logging;
using System.Text;

internal class ValidationLog : ValidationLogBase
{
    protected StringBuilder TextBuffer;
    protected string Indent;
    protected bool LocalizeMessages;

    public ValidationLog(qualelia.IValidateCallback oOtherCallback)
        : base(oOtherCallback)
    {
        TextBuffer = new StringBuilder("\r\n");
        Indent = String.Empty;
        m_error_count = 0;
        m_warning_count = 0;
    }

    override public void AddMessage(qualeliaMessageType type, String message, int line, bool retrieved)
    {
        ValidationMessage oMessage = new ValidationMessage(m_iLevel, type, message, line, retrieved);

        // when messages are localized we add error or warning text
        if (LocalizeMessages)
        {
            switch (type)
            {
                case qualeliaMessageType.MsgWarning:
                    oMessage.message = ResourceText.GetFormatted1("WarningMessageType", oMessage.message);
                    break;
                case qualeliaMessageType.MsgError:
                    oMessage.message = ResourceText.GetFormatted1("ErrorMessageType", oMessage.message);
                    break;
                default:
                    break;
            }
        }

        ValidationMessage[] newMessages = null;

        // add messages obtained in the scope to result
        if (m_oScopedMessages.Count > 0)
        {
            for (int i = 0; i < m_oScopedMessages.Count; i++)
            {
                ValidationMessage added = (ValidationMessage)m_oScopedMessages[i];
                TextBuffer.AppendFormat("{0}{1}\r\n", new String('\t', added.level), added.message);
            }
            TextBuffer.AppendFormat("{0}{1}\r\n", Indent, oMessage.message);

            // create new validation message array and copy all scope messages and reported message
            newMessages = new ValidationMessage[m_oScopedMessages.Count + 1];
            for (int i = 0; i < m_oScopedMessages.Count; i++)
                newMessages[i] = (ValidationMessage)m_oScopedMessages[i];
            newMessages[newMessages.Length - 1] = oMessage;

            // clear scoped messages list
            m_oScopedMessages.Clear();
        }
        else
        {
            // no scoped messages found just add reported message due to is reported all messages in scopes
            TextBuffer.AppendFormat("{0}{1}\r\n", Indent, oMessage.message);
            newMessages = new ValidationMessage[1];
            newMessages[0] = oMessage;
        }

        // increments for error and warning counters
        switch (type)
        {
            // error type message
            case qualeliaMessageType.MsgError:
                m_messageType = qualeliaMessageType.MsgError;
                m_finalMessageType = qualeliaMessageType.MsgError;
                m_warning_count++;
                break;
            // warning type message
            case qualeliaMessageType.MsgWarning:
                if (m_messageType == qualeliaMessageType.MsgOk)
                    m_messageType = qualeliaMessageType.MsgWarning;
                if (m_finalMessageType == qualeliaMessageType.MsgOk)
                    m_finalMessageType = qualeliaMessageType.MsgWarning;

                m_error_count++;
                break;
            // for rest don't do any additional work
            default:
                break;
        }

        // here we check if we need to add ... to report messages due to max messages for validation
        if ((m_error_count + m_warning_count) >= ValidationLogBase.MaxValidationMessages &&
            (!(m_warning_count == 1 && type == qualeliaMessageType.MsgError)))
        {
            if (m_error_count + m_warning_count == ValidationLogBase.MaxValidationMessages)
            {
                int count = newMessages.Length;
                ValidationMessage[] max = new ValidationMessage[count + 1];
                Array.Copy(newMessages, max, count);
                max[max.Length - 1] = new ValidationMessage(m_iLevel, type, "...", line);
                newMessages = max;
            }
            else
                return;
        }

        // finally send messages to callback objects
        try
        {
            if (m_oCallback != null)
                m_oCallback.Report(newMessages);
        }
        catch (Exception e)
        {
            System.Diagnostics.Debug.WriteLine(e.Message);
            m_oCallback = null;
        }
    }

    override public void BeginGroup(bool scope_start, String message, int line)
    {
        if (scope_start)
        {
            // first we need add all scoped messages
            for (int i = 0; i < m_oScopedMessages.Count; i++)
            {
                ValidationMessage added = (ValidationMessage)m_oScopedMessages[i];
                TextBuffer.AppendFormat("{0}{1}\r\n", new String('\t', added.level), added.message);
            }
            TextBuffer.AppendFormat("{0}{1}\r\n", Indent, message);

            // create new array of validation messages and copy all messages and message to report
            ValidationMessage[] newMessages = new ValidationMessage[m_oScopedMessages.Count + 1];
            for (int i = 0; i < m_oScopedMessages.Count; i++)
                newMessages[i] = (ValidationMessage)m_oScopedMessages[i];
            newMessages[newMessages.Length - 1] = new ValidationMessage(m_iLevel, qualeliaMessageType.MsgInfo, message, line);

            // clear scoped messages
            m_oScopedMessages.Clear();

            // and then finally send everything to callbacks
            try
            {
                if (m_oCallback != null)
                    m_oCallback.Report(newMessages);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
                m_oCallback = null;
            }
        }
        else
        {
            // in other case simply add scope message to list
            m_oScopedMessages.Add(new ValidationMessage(m_iLevel, qualeliaMessageType.MsgInfo, message, line));
        }

        // increment counter, reset error and warning counters
        m_iLevel++;
        m_error_count = m_warning_count = 0;
        Indent += "\t";
    }

    override public void EndGroup()
    {
        // decrement counter, reset error and warning counters
        m_iLevel--;
        m_error_count = m_warning_count = 0;

        // if we have some level symbol remove it
        if (Indent.Length > 0)
            Indent = Indent.Remove(0, 1);
        
        // remove all unnecessary messages from scoped messages due to counter decreased            
        if (m_oScopedMessages.Count > 0)
        {
            for (int i = m_oScopedMessages.Count - 1; i >= 0; i--)
            {
                ValidationMessage msg = (ValidationMessage)m_oScopedMessages[i];
                if (msg.level < m_iLevel)
                    break;

                m_oScopedMessages.RemoveAt(i);
            }
        }
    }
}

/// <summary>
/// This class contains routines for receiving validation results as text.
/// </summary>
internal class ValidationTextLog : ValidationLog
{

    public String Text;

    public ValidationTextLog(qualelia.IValidateCallback oOtherCallback)
        : base(oOtherCallback)
    {
        LocalizeMessages = true;
    }

    override public void Finish()
    {
        Text = TextBuffer.ToString();
    }
}

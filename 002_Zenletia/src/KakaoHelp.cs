/*
 * Holds one support inquiry or reply as plain public fields, with read-only properties that turn
 * the stored type and status strings into enums and the creation timestamp into a DateTime through
 * ZenleTiaUtils.
 */
using System;
using Zenletia.Support;

/// <summary>
/// 질문유형
/// </summary>
public enum QuestionType
{
	NONE,
	PAYMENT,
	GAME,
	BUG,
	SUGGESTION,
	ERROR,
	ACCOUNT,
	ETC
}

public class KakaoHelp
{
	public long id;
	public string kakaoId;
	public string questionType;
	public string subject;
	public string message;
	public bool reply;
	public long parentId;
	public string market;
	public string appVersion;
	public string operationStatus;
	public string operatorId;
	public long createDatetime;
	public long updateDatetime;

	public string replyMessage;

	/// <summary>
	/// A null or empty string yields NONE; any other value must match a QuestionType member name
	/// exactly, or Enum.Parse throws.
	/// </summary>
	public QuestionType QuestionType
	{
		get {
			if (string.IsNullOrEmpty(questionType))
				return QuestionType.NONE;

			var value = Enum.Parse (typeof(QuestionType), questionType);

			if (value != null)
				return (QuestionType)value;
			else
				return QuestionType.NONE;
		}
	}

	public OperationStatus OperationStatus
	{
		get {
			if (string.IsNullOrEmpty(operationStatus))
				return OperationStatus.NONE;	

			var value = Enum.Parse (typeof(OperationStatus), operationStatus);

			if (value != null)
				return (OperationStatus)value;
			else
				return OperationStatus.NONE;
		}
	}

	public DateTime StartDateTime
	{
		get { return ZenleTiaUtils.JavaTimeStampToDateTime (createDatetime); }
	}

}

/*
 * A serializable record of one notification: the day, the type and a localized text, plus an
 * optional focus point and zoom. The type is kept as an int field and cast back to
 * NotificationType when read.
 */
using System;
using UnityEngine;

namespace SELTAVEL
{
    [Serializable]
    public class Notification
    {
        [SerializeField]    private int             day             = 0;
        [SerializeField]    private int             type            = 0;

        [SerializeField]    private LocString       text            = null;

        public int                  Day             { get { return day; } }
        /// <summary>
        /// A new GameDate is built from day on every access.
        /// </summary>
        public GameDate             Date            { get { return new GameDate(day); } }

        public NotificationType     Type            { get { return (NotificationType) type; } }

        public LocString            Text            { get { return text; } }

        /// <summary>
        /// These are auto-properties without SerializeField, so Unity's serializer does not keep
        /// them; only the second constructor sets them.
        /// </summary>
        public Transform            FocusPoint      { get; private set; }
        public float?               FocusZoom       { get; private set; }

        public Notification(int day, NotificationType type, LocString text)
        {
            this.day    = day;
            this.type   = (int) type;
            this.text   = text;
        }

        public Notification(int day, NotificationType type, LocString text, Transform focusPoint, float? focusZoom)
        {
            this.day        = day;
            this.type       = (int) type;
            this.text       = text;

            this.FocusPoint = focusPoint;
            this.FocusZoom  = focusZoom;
        }
    }
}

/*
 * User control that draws an arrow pointing left or down and bounces it while the control is
 * visible. All instances share one static background thread that computes an offset about sixty
 * times a second and raises a static event. Each visible instance subscribes to that event and
 * applies the offset to its arrows through its Dispatcher. A static count of visible instances
 * starts the thread when the first one appears and stops it when the count falls back to zero.
 */
using System;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using MAWorks.Function.Common;


namespace MAWorks.Presentation.MainArea.ChartTab
{
	/// <summary>
	/// コマンド実行直後のアニメーションに使用する
	/// 矢印のコントロール表示用クラスです。
	/// </summary>
	public partial class AssistArrow : UserControl
	{
		#region 定義
		/// <summary>
		/// 矢印の向き
		/// </summary>
		public enum ArrowDirection
		{
			/** 左 */
			Left		=0,
			/** 下 */
			Down		=1
		}
		#endregion
		
		#region 定数
		#endregion
		
		#region 変数
		/** アニメーションの参照カウンタ */
		private static uint						AnimeReferenceCount		=0;
		/** アニメーション用スレッド */
		private static Thread					AnimationThread			=null;
		/// <summary>
		/// 矢印の位置変更通知イベント
		/// </summary>
		private static event Action<double>		ArrowPositionChanged;
		#endregion
		
		#region プロパティ
		/** 実体 */
		public static readonly DependencyProperty	DirectionProperty
			=DependencyProperty.Register( "Direction", 
										typeof( ArrowDirection ), 
										typeof( AssistArrow ),
										new PropertyMetadata( ArrowDirection.Down, 
										new PropertyChangedCallback( OnDirectionChanged ) ) );
		/// <summary>
		/// 矢印の向き
		/// </summary>
		public ArrowDirection		Direction
		{
			get{ return (ArrowDirection)GetValue( DirectionProperty ); }
			set{ SetValue( DirectionProperty, value ); }
		}
		#endregion
		
		#region ハンドラ
		/// <summary>
		/// Dependency Property が変更された時に呼ばれます。
		/// </summary>
		/// <param name="in_object"></param>
		/// <param name="in_e"></param>
		private static void OnDirectionChanged( DependencyObject in_object, 
												DependencyPropertyChangedEventArgs in_e )
		{
			// The static callback forwards the current Direction to the instance's virtual
			// handler, which derived classes may override.
			if( in_object is AssistArrow )
			{
				( in_object as AssistArrow ).OnDirectionChanged(
							( ( AssistArrow )in_object ).Direction );
			}
		}
		/// <summary>
		/// Dependency Property が変更された時に呼ばれます。
		/// </summary>
		/// <param name="in_NewValue">変更された値</param>
		protected virtual void OnDirectionChanged( ArrowDirection in_NewValue )
		{
			try
			{
				// Both arrows are hidden first, so exactly one is shown for a known direction and
				// none for any other value.
				uiArrow_Left.Visibility		=Visibility.Collapsed;
				uiArrow_Down.Visibility		=Visibility.Collapsed;
				

				switch( in_NewValue )
				{
				case ArrowDirection.Left:
					uiArrow_Left.Visibility	=Visibility.Visible;
					break;
				
				case ArrowDirection.Down:
					uiArrow_Down.Visibility	=Visibility.Visible;
					break;
				
				default:
					break;
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		#endregion
		
		#region 初期化
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AssistArrow()
		{
			InitializeComponent();
			
			IsVisibleChanged			+=
				new DependencyPropertyChangedEventHandler( AssistArrow_IsVisibleChanged );
		}
		#endregion
		
		#region イベントハンドラ
		/// <summary>
		/// 矢印の表示状態が変更された時のイベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AssistArrow_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
		{
			try
			{
				if( IsVisible )
				{
					// Subscribing before StartAnimation lets this instance receive frames from a
					// thread that starts now.
					ArrowPositionChanged		+=
						new Action<double>( AssistArrow_ArrowPositionChanged );
					StartAnimation();
				}
				else
				{
					StopAnimation();
					// A new delegate for the same instance and method compares equal, so this
					// removes the handler added above.
					ArrowPositionChanged		-=
						new Action<double>( AssistArrow_ArrowPositionChanged );
				}
			}
			catch( Exception l_e )
			{
				CMAException.ThrowException( l_e );
			}
		}
		/// <summary>
		/// 矢印の位置変更通知の受信時のイベントハンドラです。
		/// </summary>
		/// <param name="in_dbPosition">
		/// 矢印の座標
		/// </param>
		private void AssistArrow_ArrowPositionChanged( double in_dbPosition )
		{
			try
			{
				// The event is raised on the animation thread, so the update is handed to the UI
				// thread, and Invoke waits until it completes.
				this.Dispatcher.Invoke(
					new Action<double>( SetArrowPosition ), in_dbPosition );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		/// <summary>
		/// 矢印の位置を設定します。
		/// </summary>
		/// <param name="in_dbPosition">
		/// 矢印の座標
		/// </param>
		private void SetArrowPosition( double in_dbPosition )
		{
			try
			{
				// One offset drives both arrows: a larger Canvas.Right moves the left arrow
				// leftward, and a larger Canvas.Top moves the down arrow downward.
				uiArrow_Left.SetValue( Canvas.RightProperty, in_dbPosition );
				uiArrow_Down.SetValue( Canvas.TopProperty, in_dbPosition );
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		#endregion
		
		#region 処理
		/// <summary>
		/// アニメーションを開始します。
		/// </summary>
		private static void StartAnimation()
		{
			try
			{
				// The count is shared by every instance, so only the first start creates the
				// thread.
				AnimeReferenceCount++;
				if( AnimationThread == null )
				{
					AnimationThread				=new Thread( AnimationThreadProc );
					// A background thread does not keep the process alive at exit.
					AnimationThread.IsBackground=true;
					AnimationThread.Start();
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		/// <summary>
		/// アニメーションを終了します。
		/// </summary>
		private static void StopAnimation()
		{
			try
			{
				AnimeReferenceCount--;
				// The count is unsigned, so this condition holds only at zero.
				if( AnimeReferenceCount <= 0 )
				{
					AnimationThread.Abort();
					AnimationThread			=null;
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		/// <summary>
		/// アニメーション用スレッドの処理です。
		/// </summary>
		private static void AnimationThreadProc()
		{
			// 1000 / 60 is integer division, so each frame sleeps 16 ms and a 60-frame cycle lasts
			// about 0.96 s.
			const int	c_nFramePerSec	=60;
			int			l_nPlayState	=0;
			double		l_dbPosition	=0;
			
			try
			{
				l_nPlayState		=0;
				while( true )
				{
					switch( l_nPlayState )
					{
					case 0:
						l_dbPosition	=0;
						break;
					
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
						// Eleven steps of 5/12 reach 55/12, about 4.58, before state 12 snaps the
						// offset to 5.
						l_dbPosition	+=5/12.0;
						break;
					
					case 12:
						l_dbPosition	=5;
						break;
					
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
						// Eleven steps back leave 5/12, which state 24 snaps to 0; states 25 to 59
						// match no case and hold the offset at 0.
						l_dbPosition	-=5/12.0;
						break;
					
					case 24:
						l_dbPosition	=0;
						break;
					
					case 60:
						// State 60 resets the counter to 0 but still publishes the current 0, and
						// the counter is then incremented to 1. Later cycles therefore run from 1
						// to 60, 60 frames each.
						l_nPlayState=0;
						break;
					}
					
					if( ArrowPositionChanged != null )
					{
						ArrowPositionChanged( l_dbPosition );
					}
					
					Thread.Sleep( 1000 / c_nFramePerSec );
					l_nPlayState++;
				}
			}
			catch( Exception e )
			{
				CMAException.ThrowException( e );
			}
		}
		#endregion
		
		#region イベント通知
		#endregion
		
		#region その他
		#endregion
	}
}

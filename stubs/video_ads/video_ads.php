{"status": true, "video_url": "http://127.0.0.1:8000/promo.mp4", "package_name": "com.example.promotedgame", "title": "Promoted Game"}
